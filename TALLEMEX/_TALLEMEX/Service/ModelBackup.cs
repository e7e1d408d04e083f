/*
 * An empty bindable object with no properties or logic of its own.
 */
using Xamarin.Forms;
using Microcharts;
using SkiaSharp;

namespace _TALLEMEX.Service
{
    public class ModelBackup : BindableObject
    {
        public ModelBackup()
        { }
    }
}
