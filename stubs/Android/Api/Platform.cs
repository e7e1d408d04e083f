/*
 * Stand-in for Xamarin.Forms.Platform.Android: Forms.Init installs the headless platform
 * (Headless, Screen) and registers the exported renderers and effects as a device does;
 * FormsAppCompatActivity.LoadApplication keeps the App and shows its MainPage. The renderer base
 * classes exist so the app's renderers compile and register; nothing draws them.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }
        public static Context Context { get; private set; }

        public static void Init(Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            Xamarin.Forms.Platform.Android.Headless.Install();
            if (!IsInitialized)
                Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int ToolbarResource { get; set; }
        public static int TabLayoutResource { get; set; }
        /// <summary>The App this activity shows.</summary>
        public Application Application { get; private set; }

        protected void LoadApplication(Application application)
        {
            Application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            if (ToolbarResource != 0) SetContentView(Inflate(ToolbarResource));
            Screen.Start(application);
            Headless.RunPending();
        }

        /// <summary>Builds a layout of the app's resources (Resources/layout/NAME.axml or .xml beside the app) as views; ids from the app's Resource class.</summary>
        global::Android.Views.View Inflate(int layout)
        {
            var name = Resources.GetName(layout, "layout");
            // Layouts are read as raw XML from the app's folder on disk here, whereas Android
            // inflates compiled layouts from the app package.
            var dir = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "layout");
            var file = new[] { name + ".axml", name + ".xml" }.Select(f => System.IO.Path.Combine(dir, f)).FirstOrDefault(System.IO.File.Exists)
                ?? throw new InvalidOperationException("Layout not found: " + name);
            return Build(System.Xml.Linq.XElement.Load(file));
        }

        global::Android.Views.View Build(System.Xml.Linq.XElement node)
        {
            var kind = node.Name.LocalName;
            // The view's type is chosen only by the ending of the element's name (Toolbar,
            // ImageView, ImageButton), and anything else becomes a plain group or view; only
            // android:id is read, whereas Android's inflater creates the named class and applies
            // every attribute.
            global::Android.Views.View view = kind.EndsWith("Toolbar") ? new global::Android.Support.V7.Widget.Toolbar(this)
                : kind.EndsWith("ImageView") ? new global::Android.Support.V7.Widget.AppCompatImageView(this)
                : kind.EndsWith("ImageButton") ? new global::Android.Widget.ImageButton(this)
                : node.HasElements ? new global::Android.Views.ViewGroup(this) : new global::Android.Views.View(this);
            var id = (string)node.Attribute(System.Xml.Linq.XName.Get("id", "http://schemas.android.com/apk/res/android"));
            if (id != null) view.Id = Resources.GetIdentifier(id.Substring(id.IndexOf('/') + 1), "id", PackageName);
            foreach (var child in node.Elements()) ((global::Android.Views.ViewGroup)view).AddView(Build(child));
            return view;
        }

        bool paused;

        /// <summary>The app goes to sleep in the background and resumes when it comes back, as Forms' activity tells it.</summary>
        protected override void OnPause()
        {
            paused = true;
            Application?.SendSleep();
        }

        protected override void OnResume()
        {
            if (!paused) return;
            paused = false;
            Application?.SendResume();
            Headless.RunPending();
        }

        /// <summary>The back button: the visible page gets it; when nothing handles it the app goes to the background.</summary>
        public override void OnBackPressed()
        {
            if (!Screen.SendBackPressed()) base.OnBackPressed();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>What the platform drives on a renderer: given its element, laid out, released.</summary>
    internal interface IRenderer
    {
        void SetElement(VisualElement element);
        void LayOut();
        void Release();
    }

    public class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IRenderer where TElement : VisualElement
    {
        public VisualElementRenderer(Context context) : base(context) { }
        public TElement Element { get; private set; }
        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        void IRenderer.SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = (TElement)element;
            Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        /// <summary>
        /// Always laid out at 0,0 to 1080 by 1920, whatever the element's size; on a device the
        /// bounds come from measuring the layout.
        /// </summary>
        void IRenderer.LayOut() => OnLayout(true, 0, 0, 1080, 1920);

        void IRenderer.Release()
        {
            if (Element != null) Element.PropertyChanged -= OnElementPropertyChanged;
            Dispose(true);
        }
    }

    public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        public ViewRenderer(Context context) : base(context) { }
        /// <summary>
        /// Never assigned in this stub, so Control stays null; Xamarin.Forms renderers set it
        /// through SetNativeControl.
        /// </summary>
        public TNativeView Control { get; private set; }
    }

    public class PageRenderer : VisualElementRenderer<Page> { public PageRenderer(Context context) : base(context) { } }
    public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView> { public ListViewRenderer(Context context) : base(context) { } }
    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView> { public WebViewRenderer(Context context) : base(context) { } }
    public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText> { public PickerRenderer(Context context) : base(context) { } }

    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, global::Android.Views.View> { }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) =>
            new global::Android.Graphics.Color((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));
    }

    public static class ResourceManager
    {
        /// <summary>The app's drawable of that name (an image file name's extension left out).</summary>
        public static global::Android.Graphics.Drawables.Drawable GetDrawable(this global::Android.Content.Res.Resources resource, string name)
        {
            var id = resource.GetIdentifier(System.IO.Path.GetFileNameWithoutExtension(name), "drawable", null);
            return id == 0 ? null : resource.GetDrawable(id);
        }
    }
}
