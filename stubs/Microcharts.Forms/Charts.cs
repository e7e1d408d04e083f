// Stand-in for Microcharts (the 0.9 API with Entry): charts are plain values holding their entries;
// nothing is drawn from them.
using System.Collections.Generic;
using SkiaSharp;

namespace Microcharts
{
    public class Entry
    {
        public Entry(float value)
        {
            Value = value;
        }

        public float Value { get; }
        public SKColor Color { get; set; }
    }

    public abstract class Chart
    {
        public IEnumerable<Entry> Entries { get; set; }
        public float MaxValue { get; set; }
        public float MinValue { get; set; }
        public SKColor BackgroundColor { get; set; }
        public float Margin { get; set; }
    }

    public class RadialGaugeChart : Chart
    {
        public float LineSize { get; set; }
    }
}
