/*
 * Renders every Xamarin.Forms WebView on Android with a native WebView set up for pinch zoom
 * without on-screen zoom buttons, laid out at its wide viewport and initially zoomed out to fit.
 */
using _TALLEMEX.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(WebView), typeof(PdfWebViewRenderer))]

namespace _TALLEMEX.Droid.Renderers
{
    public class PdfWebViewRenderer : WebViewRenderer
    {
        public PdfWebViewRenderer(Android.Content.Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // Turns on pinch zoom, while the next setting hides the on-screen zoom buttons.
                Control.Settings.BuiltInZoomControls = true;
                Control.Settings.DisplayZoomControls = false;
                // Together, these two settings lay the page out at its wide viewport and start
                // zoomed out to fit the screen width.
                Control.Settings.LoadWithOverviewMode = true;
                Control.Settings.UseWideViewPort = true;
            }
        }
    }
}
