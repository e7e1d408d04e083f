/*
 * Prepares a scanner page for capture. It reuses the given page or creates one when null, sets the
 * title, and starts a repeating autofocus timer. The two overloads do the same for the custom page
 * and the stock ZXing page.
 */
using _TALLEMEX.View;
using System;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class QrCodeControl
    {
        public static CustomScanPage CaptureQRCODE(CustomScanPage scanPage, string Titulo = "", BarcodeFormat readerCodeFormat = BarcodeFormat.QR_CODE)
        {
            if (scanPage == null)
            {
                scanPage = new CustomScanPage();
            }

            scanPage.Title = Titulo;

            // Every three seconds the callback triggers autofocus and repeats while the page has a
            // parent. If the caller has not shown the page within three seconds, Parent is still
            // null and the timer stops after its first tick.
            Device.StartTimer(new TimeSpan(0, 0, 0, 3, 0), () =>
            {
                scanPage.zxing.AutoFocus();
                return scanPage.Parent != null;
            });

            return scanPage;
        }
        public static ZXingScannerPage CaptureQRCODE(ZXingScannerPage scanPage, string Titulo = "", BarcodeFormat readerCodeFormat = BarcodeFormat.QR_CODE)
        {
            if (scanPage == null)
            {
                scanPage = new ZXingScannerPage();
            }

            scanPage.Title = Titulo;

            Device.StartTimer(new TimeSpan(0, 0, 0, 3, 0), () =>
            {
                scanPage.AutoFocus();
                return scanPage.Parent != null;
            });

            return scanPage;
        }
    }
}
