/*
 * Text helpers for searches: RemoveAccents drops the diacritics, so "João" matches "joao".
 */
using System.Globalization;
using System.Linq;
using System.Text;

namespace _TALLEMEX.UI.Util
{
    public static class UtilsStrings
    {
        public static string RemoveAccents(this string text)
        {
            var chars = text.Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark);
            return new string(chars.ToArray()).Normalize(NormalizationForm.FormC);
        }
    }
}
