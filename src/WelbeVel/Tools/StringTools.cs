/*
 * Adds a string extension that uppercases the first character and lowercases the rest, returning
 * null or empty input unchanged.
 */
namespace WelbeVel.Tools
{
    public static class StringTools
    {
        /// <summary>
        /// "EQUIPMENT tier" becomes "Equipment tier".
        /// </summary>
        public static string ToSentenceCase(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return text.Substring(0, 1).ToUpper() + text.Substring(1).ToLower();
        }
    }
}
