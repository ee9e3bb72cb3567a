namespace Xt.Helpers
{
    /// <summary>
    /// Extension methods for strings.
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// Returns the text with its first letter in upper case.
        /// </summary>
        /// <param name="text">The text.</param>
        public static string UppercaseFirst(this string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            return char.ToUpper(text[0]) + text.Substring(1);
        }
    }
}
