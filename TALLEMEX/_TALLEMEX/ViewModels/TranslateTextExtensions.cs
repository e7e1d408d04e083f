/*
 * "texto".TranslateText(): the text in the selected language, through TranslateExtension.
 */
using _TALLEMEX.Helpers;

namespace _TALLEMEX.ViewModels
{
    public static class TranslateTextExtensions
    {
        public static string TranslateText(this string text)
        {
            return new TranslateExtension().TranslateText(text);
        }
    }
}
