/*
 * Draws a count over a toolbar icon: SetBadgeText lays a badge (background colour, text colour,
 * the count) over the menu item's icon; an empty or "0" count shows no badge.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace _TALLEMEX.Droid
{
    public class BadgeDrawable : Drawable
    {
        public string Text { get; private set; }
        public Color Background { get; }
        public Color TextColor { get; }

        public BadgeDrawable(Context context, Color background, Color textColor)
        {
            Background = background;
            TextColor = textColor;
        }

        public void SetCount(string count) => Text = count;

        public bool Visible => !string.IsNullOrEmpty(Text) && Text != "0";

        public static void SetBadgeText(Context context, IMenuItem item, string text, Color background, Color textColor)
        {
            if (item?.Icon == null) return;
            var layers = item.Icon as LayerDrawable;
            var icon = layers != null ? layers.Layers[0] : item.Icon;
            var badge = new BadgeDrawable(context, background, textColor);
            badge.SetCount(text);
            item.SetIcon(new LayerDrawable(new Drawable[] { icon, badge }));
        }
    }
}
