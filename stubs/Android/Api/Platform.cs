/*
 * Stand-in for Xamarin.Forms.Platform.Android: Forms.Init installs the headless platform
 * (Headless, Screen) and registers the exported renderers and effects as a device does;
 * FormsAppCompatActivity.LoadApplication keeps the App and shows its MainPage. The renderer base
 * classes exist so the app's renderers compile and register; nothing draws them.
 */
using System;
using System.ComponentModel;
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
            Screen.Start(application);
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

    public class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup where TElement : VisualElement
    {
        public VisualElementRenderer(Context context) : base(context) { }
        public TElement Element { get; private set; }
        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        public ViewRenderer(Context context) : base(context) { }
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
