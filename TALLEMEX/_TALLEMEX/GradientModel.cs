/*
 * Plain settings for drawing a gradient view: its size, corner rounding and direction.
 */
namespace _TALLEMEX
{
    public class GradientModel
    {
        public double ViewWidth { get; set; }
        public double ViewHeight { get; set; }
        public bool RoundCorners { get; set; }
        public double CornerRadius { get; set; }
        public bool LeftToRight { get; set; }
    }
}
