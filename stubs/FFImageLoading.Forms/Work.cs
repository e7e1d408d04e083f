// Stand-in for FFImageLoading's work, cache and device types that CachedImage's callers name.
using System;

namespace FFImageLoading
{
    /// <summary>The device side: the folder where file image sources (the app's drawables) are read.</summary>
    public static class StandIn
    {
        public static string Folder { get; set; } = Environment.CurrentDirectory;
    }
}

namespace FFImageLoading.Work
{
    public class ImageInformation
    {
        public int OriginalWidth { get; set; }
        public int OriginalHeight { get; set; }
    }

    public interface ITransformation
    {
    }

    public enum LoadingPriority
    {
        Normal = 0,
        Highest = 10
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        None
    }
}
