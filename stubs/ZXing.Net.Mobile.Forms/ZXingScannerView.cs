// Stand-in for ZXing.Net.Mobile's Forms scanner view and page. There is no camera: the device hands in
// what the camera would read, either a text (Scan) or a picture of a code, decoded by the served
// ZXing.Net (ScanImage). Each view that is scanning and analyzing gets the result through OnScanResult.
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);

        static readonly List<ZXingScannerView> scanning = new List<ZXingScannerView>();

        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    lock (scanning)
                    {
                        scanning.Remove((ZXingScannerView)bindable);
                        if ((bool)newValue)
                            scanning.Add((ZXingScannerView)bindable);
                    }
                });

        public static readonly BindableProperty IsAnalyzingProperty =
            BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        public MobileBarcodeScanningOptions Options { get; set; }

        public void AutoFocus()
        {
        }

        /// <summary>The device: the camera reads a QR code holding this text. Returns how many views got it.</summary>
        public static int Scan(string text)
        {
            return Hand(new Result(text, null, null, BarcodeFormat.QR_CODE));
        }

        /// <summary>The device: the camera sees this picture; a code ZXing.Net reads in it is handed on.</summary>
        public static int ScanImage(string path)
        {
            using (var bitmap = SKBitmap.Decode(path) ?? throw new ArgumentException("Not an image: " + path))
            {
                var pixels = bitmap.Copy(SKColorType.Bgra8888);
                var source = new RGBLuminanceSource(pixels.Bytes, pixels.Width, pixels.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
                pixels.Dispose();
                var result = new BarcodeReaderGeneric().Decode(source);
                return result == null ? 0 : Hand(result);
            }
        }

        static int Hand(Result result)
        {
            ZXingScannerView[] views;
            lock (scanning)
                views = scanning.Where(v => v.IsAnalyzing).ToArray();
            foreach (var view in views)
                view.OnScanResult?.Invoke(result);
            return views.Length;
        }
    }

    public class ZXingScannerPage : ContentPage
    {
        readonly ZXingScannerView scanner;

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null)
        {
            Content = scanner = new ZXingScannerView { Options = options };
        }

        public void AutoFocus()
        {
            scanner.AutoFocus();
        }
    }
}

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public int DelayBetweenContinuousScans { get; set; }
        public List<BarcodeFormat> PossibleFormats { get; set; }
        public bool? AutoRotate { get; set; }
        public bool? UseFrontCameraIfAvailable { get; set; }
        public bool DisableAutofocus { get; set; }
    }
}
