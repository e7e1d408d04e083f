// Stand-in for Plugin.Multilingual: the device's culture (settable, pt-BR by default) and cultures by name.
using System.Globalization;

namespace Plugin.Multilingual
{
    public class CrossMultilingual
    {
        public static CrossMultilingual Current { get; } = new CrossMultilingual();

        /// <summary>The device's language setting.</summary>
        public static CultureInfo DeviceCulture { get; set; } = new CultureInfo("pt-BR");

        public CultureInfo DeviceCultureInfo => DeviceCulture;

        public CultureInfo GetCultureInfo(string name) => new CultureInfo(name);
    }
}
