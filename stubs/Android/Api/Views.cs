/*
 * Stand-in for the device's Android.Graphics, Android.Views, Android.Widget and Android.Webkit
 * types, and the old Support-library types, as far as the Android part calls them. Views keep
 * their state (children, tags, drawables) but nothing is drawn.
 */
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;
        public Color(int argb) { this.argb = argb; }
        public Color(int r, int g, int b, int a) { argb = (a << 24) | (r << 16) | (g << 8) | b; }
        public static Color Gray => new Color(unchecked((int)0xFF808080));
        public static Color DarkSeaGreen => new Color(unchecked((int)0xFF8FBC8F));
        public static explicit operator int(Color c) => c.argb;
        public int ToArgb() => argb;

        /// <summary>Parses #RRGGBB or #AARRGGBB.</summary>
        public static Color ParseColor(string text)
        {
            // Unlike Android, which needs the leading # and also takes color names such as red or
            // gray, this stub strips any leading # and takes only six or eight hex digits, so
            // names throw here.
            var hex = text.TrimStart('#');
            if (hex.Length != 6 && hex.Length != 8) throw new ArgumentException("Unknown color");
            var v = Convert.ToUInt32(hex, 16);
            return new Color(unchecked((int)(hex.Length == 6 ? 0xFF000000 | v : v)));
        }
    }

    public class Bitmap
    {
        internal Bitmap(int resource, int width, int height) { Resource = resource; Width = width; Height = height; }
        public int Resource { get; }
        public int Width { get; }
        public int Height { get; }
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(src.Resource, dstWidth, dstHeight);
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Any id gives a 1 by 1 bitmap that only records the id; Android decodes the resource's
        /// image at its real size and gives null when it cannot.
        /// </summary>
        public static Bitmap DecodeResource(Content.Res.Resources res, int id) => new Bitmap(id, 1, 1);
    }

    public class Paint
    {
        public enum Style { Fill, Stroke, FillAndStroke }
        public Color Color { get; set; }
        public Style CurrentStyle { get; private set; }
        public void SetStyle(Style style) => CurrentStyle = style;
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable { }

    public class ShapeDrawable : Drawable
    {
        public Paint Paint { get; } = new Paint();
        /// <summary>
        /// Padding is dropped in this stub; Android keeps it on the drawable.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }
    }

    public class LayerDrawable : Drawable
    {
        public LayerDrawable(Drawable[] layers) { Layers = layers; }
        public Drawable[] Layers { get; }
        /// <summary>
        /// Insets are dropped in this stub; Android stores each layer's inset and uses it to place
        /// the layer.
        /// </summary>
        public void SetLayerInset(int index, int l, int t, int r, int b) { }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Content.Res.Resources res, Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
        public Views.GravityFlags Gravity { get; set; }
    }
}

namespace Android.Views
{
    [Flags] public enum GravityFlags { Bottom = 80, Center = 17, Top = 48 }
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    [Flags] public enum WindowManagerFlags { TranslucentStatus = 0x4000000, DrawsSystemBarBackgrounds = unchecked((int)0x80000000) }
    [Flags] public enum StatusBarVisibility { Visible = 0 }

    public interface IViewParent { void BringChildToFront(View child); }

    public class View
    {
        public View(Context context) { Context = context; }
        public Context Context { get; }
        public Content.Res.Resources Resources => Context.Resources;
        public int Id { get; set; }
        public object Tag { get; set; }
        public ViewStates Visibility { get; set; }
        public IViewParent Parent { get; internal set; }
        public Graphics.Drawables.Drawable Background { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; } = new ViewGroup.LayoutParams();
        public StatusBarVisibility SystemUiVisibility { get; set; }
        public event EventHandler Click;
        public bool PerformClick() { Click?.Invoke(this, EventArgs.Empty); return Click != null; }
        public void SetBackground(Graphics.Drawables.Drawable drawable) => Background = drawable;
        public void SetBackgroundDrawable(Graphics.Drawables.Drawable drawable) => Background = drawable;
        public virtual void DispatchSetSelected(bool selected) { }
        protected virtual void OnLayout(bool changed, int l, int t, int r, int b) { }
        protected virtual void Dispose(bool disposing) { }
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public class LayoutParams { }
        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        /// <summary>
        /// The removed child keeps its Parent here, whereas Android clears the parent of a view it
        /// removes.
        /// </summary>
        public void RemoveViewAt(int index) => children.RemoveAt(index);
        /// <summary>
        /// A child that already has a parent is added again without complaint, unlike Android,
        /// which throws IllegalStateException.
        /// </summary>
        public void AddView(View child) { children.Add(child); child.Parent = this; }
        public void AddView(View child, LayoutParams layoutParams) { AddView(child); child.LayoutParameters = layoutParams; }
        public void BringChildToFront(View child) { if (children.Remove(child)) children.Add(child); }
    }

    public class Window
    {
        public WindowManagerFlags Flags { get; private set; }
        public Graphics.Color StatusBarColor { get; private set; }
        public View DecorView { get; } = new View(Android.App.Application.Context);
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void SetStatusBarColor(Graphics.Color color) => StatusBarColor = color;
    }

    public interface IMenuItem
    {
        string TitleFormatted { get; }
        Graphics.Drawables.Drawable Icon { get; }
        IMenuItem SetIcon(Graphics.Drawables.Drawable icon);
    }

    public interface IMenu
    {
        int Size();
        IMenuItem GetItem(int index);
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public Graphics.Drawables.Drawable Drawable { get; private set; }
        public void SetImageDrawable(Graphics.Drawables.Drawable drawable) => Drawable = drawable;
    }

    public class ImageButton : ImageView { public ImageButton(Context context) : base(context) { } }
    public class EditText : View { public EditText(Context context) : base(context) { } }

    public class ListView : ViewGroup
    {
        public ListView(Context context) : base(context) { }
        public int SelectedItemPosition { get; private set; }
        public int Selector { get; private set; }
        public void SetSelection(int position) => SelectedItemPosition = position;
        public void SetSelector(int resId) => Selector = resId;
    }
}

namespace Android.Webkit
{
    public class WebSettings
    {
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
    }

    public class WebView : Views.View
    {
        public WebView(Context context) : base(context) { }
        public WebSettings Settings { get; } = new WebSettings();
    }
}

namespace Android.Media
{
    // The app only imports this namespace.
    internal static class Namespace { }
}

namespace Android.Support.V7.Widget
{
    using Android.Views;

    public class AppCompatImageView : Android.Widget.ImageView { public AppCompatImageView(Context context) : base(context) { } }

    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        /// <summary>The menu the platform fills from the visible page's toolbar items.</summary>
        public IMenu Menu { get; } = new Xamarin.Forms.Platform.Android.ToolbarMenu();
    }
}

namespace Android.Support.V7.Graphics.Drawable
{
    public class DrawerArrowDrawable : Android.Graphics.Drawables.Drawable { }
}

namespace Android.Support.V4.App
{
    using Android.App;

    public static class NotificationCompat
    {
        public const int BadgeIconSmall = 1;
        public const int PriorityHigh = 1;

        public abstract class Style { internal abstract void Apply(Notification n); }

        public class BigTextStyle : Style
        {
            string text, summary;
            public BigTextStyle BigText(string cs) { text = cs; return this; }
            public BigTextStyle SetSummaryText(string cs) { summary = cs; return this; }
            internal override void Apply(Notification n)
            {
                if (text != null) n.Extras.PutString("android.bigText", text);
                if (summary != null) n.Extras.PutString("android.summaryText", summary);
            }
        }

        public class Builder
        {
            readonly Notification notification = new Notification();
            Style style;
            public Builder(Content.Context context) { }
            /// <summary>
            /// This builder ignores the badge icon, icons, color, priority, defaults and
            /// auto-cancel and keeps only the channel, content intent, title, text and style;
            /// Android's builder stores them all on the notification.
            /// </summary>
            public Builder SetBadgeIconType(int icon) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Graphics.Bitmap icon) => this;
            public Builder SetColor(int argb) => this;
            public Builder SetPriority(int priority) => this;
            public Builder SetDefaults(int defaults) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetChannelId(string id) { notification.ChannelId = id; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetContentTitle(string title) { notification.Extras.PutString(Notification.ExtraTitle, title); return this; }
            public Builder SetContentText(string text) { notification.Extras.PutString(Notification.ExtraText, text); return this; }
            public Builder SetStyle(Style s) { style = s; return this; }
            public Notification Build() { style?.Apply(notification); return notification; }
        }
    }
}
