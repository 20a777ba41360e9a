using System;
using System.Reflection;

namespace SyteVia.Common
{
    public static class ExceptionUtility
    {
        /// <summary>
        /// The exception that really failed, taken from under any TargetInvocationException.
        /// </summary>
        public static Exception GetRealException(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            return ex;
        }
    }
}
