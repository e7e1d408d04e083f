// Generated-style resource ids for Resources/ (written by hand: aapt's R.java is not turned into C# in this build).
#pragma warning disable 1591
namespace _TALLEMEX.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int close_white_px = 0x7f020000;
            public const int ic_noticon = 0x7f020001;
            public const int master_icon_padrao_36px = 0x7f020002;
        }

        public partial class Id
        {
            public const int toolbar = 0x7f080000;
            public const int toolbar_image_left = 0x7f080001;
        }

        public partial class Layout
        {
            public const int empty_selector = 0x7f030000;
            public const int Toolbar = 0x7f030001;
        }
    }
}
