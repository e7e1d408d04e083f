/*
 * Turns a news item's HTML body into a full page for a WebView, with a viewport tag, an embedded
 * OpenSans font, justified 17px paragraphs and 15px side margins.
 */
using System;
using _TALLEMEX.Models;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class NoticiasDetailViewModel : BaseViewModel
    {
        public DataMateria noticia { get; set; }

        public Xamarin.Forms.HtmlWebViewSource HtmlSource { get; set; }

        public NoticiasDetailViewModel(DataMateria noticia)
        {
            string fonte;

            // The font URL points at each platform's bundled files: Android reads from its asset
            // folder, the other platforms from Fonts/.
            if (Device.RuntimePlatform == Device.Android)
            {
                fonte = "file:///android_asset/";
            }
            else
            {
                fonte = "Fonts/";
            }

            // Line breaks and empty paragraphs are removed, so "<p>Oi</p><br/><p>&nbsp;</p>"
            // becomes "<p>Oi</p>".
            string textomateria = noticia.textomateria.Replace("<br/>", "").Replace(" < br/>", "").Replace("<p>&nbsp;</p>","");

            HtmlSource = new Xamarin.Forms.HtmlWebViewSource { Html = "<html><head><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\"></head>" +
                "<style type=\"text/css\">@font-face {font-family: OpenSans;src: url('" + fonte + "OpenSans-Regular.ttf')}" +
                "p {font-family: OpenSans;font-size: 17px;text-align: justify;}" +
                "body {margin: 0px 15px;}" +
                "</style><body>" + textomateria + "</body></html>" };

            this.noticia = noticia;
        }
    }
}
