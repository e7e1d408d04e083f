/*
 * The QR code scanner page. Its scanner view is the public zxing field, which the view models
 * start and stop and whose OnScanResult they handle.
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
    }
}
