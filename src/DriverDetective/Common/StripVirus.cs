using System.Text.RegularExpressions;

namespace SyteVia.DriverDetective.Common
{
    public static class StripVirus
    {
        private static readonly Regex InjectedBlock = new Regex(@"<(script|iframe)\b[^>]*>.*?</\1\s*>",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// Removes the script and iframe blocks that file-infecting viruses inject into data files
        /// and returns the rest unchanged.
        /// </summary>
        public static string Strip(string text)
        {
            return InjectedBlock.Replace(text, string.Empty);
        }
    }
}
