/*
 * A WebView subclass that adds a bindable string property, Base64Pdf, backed by a static
 * BindableProperty.
 */
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class PdfWebView : WebView
    {
        public PdfWebView()
        {

        }
        /// <summary>
        /// The value is stored in the bindable property system, so it can be set through data
        /// binding.
        /// </summary>
        public string Base64Pdf
        {
            get
            {
                return (string) GetValue(Base64PdfProperty);
            }
            set
            {
                SetValue(Base64PdfProperty, value);
            }
        }
        public static readonly BindableProperty Base64PdfProperty = BindableProperty.Create(
            "Uri",
            typeof(string),
            typeof(PdfWebView)
        );
    }
}
