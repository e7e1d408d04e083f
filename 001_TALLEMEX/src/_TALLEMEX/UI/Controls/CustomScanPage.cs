/*
 * The QR code scanner page. Its scanner view is the public zxing field, which the view models
 * start and stop and whose OnScanResult they handle; it scans while it is shown.
 */
using ZXing.Net.Mobile.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class CustomScanPage : ZXingScannerPage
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
