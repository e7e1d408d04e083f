/*
 * String helpers for the translator: FirstCharToUpper gives "Aceitar" for "aceitar".
 */
namespace _TALLEMEX.Helpers
{
    public static class StringExtensions
    {
        public static string FirstCharToUpper(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return char.ToUpper(text[0]) + text.Substring(1);
        }
    }
}
