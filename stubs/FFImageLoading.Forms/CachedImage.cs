// Stand-in for FFImageLoading's CachedImage: an Image that reads its source off the main thread and
// raises Success with the image's real size, or Error when the source cannot be read as an image.
// File sources are looked up in StandIn.Folder (the app's drawables), web sources are downloaded; nothing is drawn or cached.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Work;
using SkiaSharp;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        /// <summary>
        /// The placeholders are stored but never shown in this stub, unlike FFImageLoading, which
        /// displays the loading placeholder while the source loads and the error placeholder when
        /// it fails.
        /// </summary>
        public static readonly BindableProperty LoadingPlaceholderProperty =
            BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage));

        public static readonly BindableProperty ErrorPlaceholderProperty =
            BindableProperty.Create(nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage));

        public static readonly BindableProperty TransformPlaceholdersProperty =
            BindableProperty.Create(nameof(TransformPlaceholders), typeof(bool), typeof(CachedImage), true);

        public ImageSource LoadingPlaceholder
        {
            get => (ImageSource)GetValue(LoadingPlaceholderProperty);
            set => SetValue(LoadingPlaceholderProperty, value);
        }

        public ImageSource ErrorPlaceholder
        {
            get => (ImageSource)GetValue(ErrorPlaceholderProperty);
            set => SetValue(ErrorPlaceholderProperty, value);
        }

        public bool TransformPlaceholders
        {
            get => (bool)GetValue(TransformPlaceholdersProperty);
            set => SetValue(TransformPlaceholdersProperty, value);
        }

        /// <summary>
        /// These settings are kept but not used here: the image is never transformed or
        /// downsampled, and a failed load is not retried, unlike FFImageLoading, which applies
        /// Transformations, DownsampleToViewSize and RetryCount.
        /// </summary>
        public List<ITransformation> Transformations { get; set; } = new List<ITransformation>();
        public bool DownsampleToViewSize { get; set; }
        [TypeConverter(typeof(LoadingPriorityConverter))]
        public LoadingPriority LoadingPriority { get; set; }
        public CacheType? CacheType { get; set; }
        public int RetryCount { get; set; }
        public int RetryDelay { get; set; }
        public bool? BitmapOptimizations { get; set; }

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;
        public event EventHandler<CachedImageEvents.ErrorEventArgs> Error;

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == SourceProperty.PropertyName)
                ReloadImage();
        }

        public void ReloadImage()
        {
            var source = Source;
            if (source == null)
                return;
            Task.Run(async () =>
            {
                try
                {
                    using (var stream = await OpenAsync(source))
                    using (var codec = SKCodec.Create(stream) ?? throw new InvalidDataException("Not an image."))
                    {
                        var info = new ImageInformation { OriginalWidth = codec.Info.Width, OriginalHeight = codec.Info.Height };
                        Device.BeginInvokeOnMainThread(() => Success?.Invoke(this, new CachedImageEvents.SuccessEventArgs(info)));
                    }
                }
                catch (Exception ex)
                {
                    Device.BeginInvokeOnMainThread(() => Error?.Invoke(this, new CachedImageEvents.ErrorEventArgs(ex)));
                }
            });
        }

        static async Task<Stream> OpenAsync(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    var path = Path.Combine(StandIn.Folder, file.File);
                    if (!File.Exists(path) && Path.GetExtension(path) == string.Empty)
                        path = Directory.EnumerateFiles(StandIn.Folder, file.File + ".*").FirstOrDefault() ?? path;
                    return File.OpenRead(path);
                case UriImageSource uri:
                    using (var client = new System.Net.Http.HttpClient())
                        return new MemoryStream(await client.GetByteArrayAsync(uri.Uri));
                case IStreamImageSource stream:
                    var s = await stream.GetStreamAsync(CancellationToken.None);
                    var copy = new MemoryStream();
                    await s.CopyToAsync(copy);
                    copy.Position = 0;
                    return copy;
                default:
                    throw new NotSupportedException("Only file, web and stream sources can be read here.");
            }
        }
    }

    /// <summary>Reads a priority by name or by number (XAML sets both).</summary>
    public class LoadingPriorityConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            return int.TryParse(value, out var number) ? (LoadingPriority)number : (LoadingPriority)Enum.Parse(typeof(LoadingPriority), value);
        }
    }

    public static class CachedImageEvents
    {
        public class SuccessEventArgs : Args.SuccessEventArgs
        {
            public SuccessEventArgs(ImageInformation imageInformation) : base(imageInformation)
            {
            }
        }

        public class ErrorEventArgs : EventArgs
        {
            public ErrorEventArgs(Exception exception)
            {
                Exception = exception;
            }

            public Exception Exception { get; }
        }
    }
}

namespace FFImageLoading.Args
{
    public class SuccessEventArgs : EventArgs
    {
        public SuccessEventArgs(ImageInformation imageInformation)
        {
            ImageInformation = imageInformation;
        }

        public ImageInformation ImageInformation { get; }
    }
}

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : FFImageLoading.Forms.CachedImage
    {
    }
}
