// Stand-in for FFImageLoading's transformations: plain values that CachedImage holds; nothing is transformed.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
    }

    public class GrayscaleTransformation : ITransformation
    {
    }

    public class RoundedTransformation : ITransformation
    {
        public double Radius { get; set; }
        public double BorderSize { get; set; }
        public string BorderHexColor { get; set; }
    }
}
