using System;

namespace SyteVia.Common
{
    public static class SafeValue
    {
        /// <summary>
        /// The value as a string; empty for null.
        /// </summary>
        public static string String(object value)
        {
            return Convert.ToString(value);
        }
    }
}
