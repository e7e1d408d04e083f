/*
 * The QR code scanner page. Its scanner view is the public zxing field, which the view models
 * start and stop and whose OnScanResult they handle; it scans while it is shown. It is one of the
 * app's pages (BasePage), so the app's alerts show over it.
 */
using _TALLEMEX.View;
using ZXing.Net.Mobile.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class CustomScanPage : BasePage
    {
        public ZXingScannerView zxing;

        public CustomScanPage()
        {
            zxing = new ZXingScannerView();
            Content = zxing;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            zxing.IsAnalyzing = true;
            zxing.IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            zxing.IsScanning = false;
            base.OnDisappearing();
        }
    }
}
