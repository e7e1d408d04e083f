/*
 * Stand-in for the screen the Android platform draws: which page is visible (the top popup or
 * alert, then the top modal, then the MainPage chain), Appearing/Disappearing as pages enter and
 * leave that chain, pages made platform-enabled, alerts and action sheets held until answered
 * (or answered from a queue), and the global navigation that, as on a device, refuses PushAsync
 * outside a NavigationPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>A dialog on the screen: an alert (Accept/Cancel), an action sheet (Buttons) or a prompt.</summary>
    public class Dialog
    {
        public string Kind, Title, Message, Accept, Cancel, Destruction;
        public string[] Buttons = new string[0];
        internal Action<object> Reply;
        /// <summary>Closes the dialog as a person would by a button or text: an alert takes true for its accept button
        /// (or yes/ok), an action sheet the button text, a prompt the text (null when cancelled).</summary>
        public void Answer(string text)
        {
            if (Kind == "alert") Answer(string.Equals(text, Accept, StringComparison.OrdinalIgnoreCase) || text is "yes" or "ok" or "true");
            else if (Kind == "sheet") Answer((object)(new[] { Destruction, Cancel }.Concat(Buttons).FirstOrDefault(b => string.Equals(b, text, StringComparison.OrdinalIgnoreCase)) ?? text));
            else Answer((object)(string.Equals(text, Cancel, StringComparison.OrdinalIgnoreCase) ? null : text));
        }

        /// <summary>Closes the dialog with that result (bool for an alert, string for the others).</summary>
        public void Answer(object value)
        {
            Screen.Dialogs.Remove(this);
            Reply(value);
            Headless.RunPending();
        }
    }

    /// <summary>The toolbar's menu: one item per toolbar item of the visible pages; an icon set on it stays with its toolbar item.</summary>
    public class ToolbarMenu : global::Android.Views.IMenu
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<ToolbarItem, global::Android.Graphics.Drawables.Drawable> icons =
            new System.Runtime.CompilerServices.ConditionalWeakTable<ToolbarItem, global::Android.Graphics.Drawables.Drawable>();

        static List<ToolbarItem> Items() => Screen.Chain().SelectMany(p => p.ToolbarItems).Distinct().OrderBy(t => t.Priority).ToList();
        public int Size() => Items().Count;
        public global::Android.Views.IMenuItem GetItem(int index) => new MenuItem(Items()[index]);

        /// <summary>The icon drawn for the toolbar item (a badge lies over it once set).</summary>
        public static global::Android.Graphics.Drawables.Drawable Icon(ToolbarItem item) =>
            icons.TryGetValue(item, out var icon) ? icon : item.IconImageSource == null ? null
            : new global::Android.Graphics.Drawables.BitmapDrawable(null, new global::Android.Graphics.Bitmap(0, 1, 1));

        class MenuItem : global::Android.Views.IMenuItem
        {
            readonly ToolbarItem item;
            public MenuItem(ToolbarItem item) { this.item = item; }
            public string TitleFormatted => item.Text;
            public global::Android.Graphics.Drawables.Drawable Icon => ToolbarMenu.Icon(item);
            public global::Android.Views.IMenuItem SetIcon(global::Android.Graphics.Drawables.Drawable icon) { icons.AddOrUpdate(item, icon); return this; }
        }
    }

    public static class Screen
    {
        static readonly object subscriber = new object();
        static List<Page> chain = new List<Page>();
        static bool refreshing;
        internal static Application App;
        /// <summary>Open dialogs, the last on top.</summary>
        public static List<Dialog> Dialogs { get; } = new List<Dialog>();
        /// <summary>Answers given in advance to the next dialogs (bool, button text or prompt text).</summary>
        public static Queue<object> Answers { get; } = new Queue<object>();
        /// <summary>The popup stack (Rg.Plugins.Popup), bottom first.</summary>
        static IEnumerable<Page> Popups() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack;

        internal static void Install()
        {
            Dialogs.Clear();
            Answers.Clear();
            chain = new List<Page>();
            App = null;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (p, a) =>
                Show(new Dialog { Kind = "alert", Title = a.Title, Message = a.Message, Accept = a.Accept, Cancel = a.Cancel, Reply = v => a.SetResult(v is bool b && b) }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (p, a) =>
                Show(new Dialog { Kind = "sheet", Title = a.Title, Cancel = a.Cancel, Destruction = a.Destruction, Buttons = (a.Buttons ?? new string[0]).ToArray(), Reply = v => a.SetResult(v as string) }));
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (p, a) =>
                Show(new Dialog { Kind = "prompt", Title = a.Title, Message = a.Message, Accept = a.Accept, Cancel = a.Cancel, Reply = v => a.SetResult(v as string) }));
        }

        static void Show(Dialog dialog)
        {
            if (Answers.Count > 0) { dialog.Reply(Answers.Dequeue()); return; }
            Dialogs.Add(dialog);
        }

        internal static void Start(Application app)
        {
            App = app;
            app.NavigationProxy.Inner = new GlobalNavigation();
            app.DescendantAdded += (s, e) => { if (e.Element is VisualElement v) Enable(v); };
            app.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) Refresh(); };
            foreach (var e in app.Descendants().OfType<VisualElement>()) Enable(e);
            app.SendStart();
            Refresh();
        }

        static void Enable(VisualElement element)
        {
            foreach (var v in new[] { element }.Concat(element.Descendants().OfType<VisualElement>()))
            {
                ((IVisualElementController)v).IsPlatformEnabled = true;
                if (v is WebView web && !Loaded.TryGetValue(web, out _))
                {
                    Loaded.Add(web, null);
                    web.PropertyChanged += (s, e) => { if (e.PropertyName == WebView.SourceProperty.PropertyName) Load(web); };
                    Load(web);
                }
            }
        }

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<WebView, object> Loaded = new System.Runtime.CompilerServices.ConditionalWeakTable<WebView, object>();

        /// <summary>What a web view shows: its address, or the base address of the HTML it was given and the scripts that HTML loads
        /// from the app's assets (file:///android_asset/, the base when none is given), each found or missing in Assets/ beside the app.</summary>
        public static string Url(WebViewSource source) => (source as UrlWebViewSource)?.Url ?? (source is HtmlWebViewSource html ? $"html ({html.Html?.Length ?? 0} chars) at {html.BaseUrl}{Scripts(html)}" : null);

        const string AssetUrl = "file:///android_asset/";

        static string Scripts(HtmlWebViewSource html) => string.Concat(System.Text.RegularExpressions.Regex.Matches(html.Html ?? "", "<script[^>]*\\ssrc=\"([^\"]+)\"")
            .Select(m => new Uri(new Uri(html.BaseUrl ?? AssetUrl), m.Groups[1].Value).AbsoluteUri).Where(u => u.StartsWith(AssetUrl))
            .Select(u => $", {u} {(System.IO.File.Exists(System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", u.Substring(AssetUrl.Length))) ? "found" : "missing")}"));

        /// <summary>A web view on screen loads its source as the phone's browser engine reports it (nothing is fetched): an address is
        /// first offered to the Navigating handlers, which may cancel it, then Navigated is raised.</summary>
        static void Load(WebView web)
        {
            var url = Url(web.Source);
            if (url == null) return;
            if (web.Source is UrlWebViewSource)
            {
                var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, url);
                ((IWebViewController)web).SendNavigating(navigating);
                if (navigating.Cancel) return;
            }
            ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, url, WebNavigationResult.Success));
        }

        /// <summary>The page the person sees, popups excluded: the top modal or MainPage, down its current pages.</summary>
        public static Page CurrentPage => MainChain().LastOrDefault();

        /// <summary>The top popup page, if any.</summary>
        public static Page TopPopup => Popups().LastOrDefault();

        /// <summary>The visible pages, the outermost first.</summary>
        public static List<Page> Chain() => MainChain();

        static List<Page> MainChain()
        {
            var list = new List<Page>();
            if (App == null) return list;
            var page = App.NavigationProxy.ModalStack.LastOrDefault() ?? App.MainPage;
            while (page != null)
            {
                list.Add(page);
                switch (page)
                {
                    case NavigationPage nav: page = nav.CurrentPage; break;
                    case FlyoutPage flyout:
                        // The drawer's page is attached with the flyout page, open or closed, as on the device: it appears once.
                        if (flyout.Flyout != null) list.Add(flyout.Flyout);
                        page = flyout.Detail; break;
                    case TabbedPage tabs: page = tabs.CurrentPage; break;
                    case CarouselPage carousel: page = carousel.CurrentPage; break;
                    default: page = null; break;
                }
            }
            return list;
        }

        /// <summary>Sends Appearing/Disappearing to the pages that entered or left the visible chain (the popup stack sends its own).</summary>
        public static void Refresh()
        {
            if (refreshing || App == null) return;
            refreshing = true;
            try
            {
                for (int n = 0; n < 20; n++)
                {
                    foreach (var p in Popups()) Enable(p);
                    var now = MainChain();
                    if (now.SequenceEqual(chain)) break;
                    var old = chain;
                    chain = now;
                    foreach (var p in old.Where(p => !now.Contains(p)).Reverse())
                    {
                        p.SendDisappearing();
                        if (p.Parent == null || (p.Parent is NavigationPage nav && !nav.Navigation.NavigationStack.Contains(p))) Release(p);
                    }
                    foreach (var p in now.Where(p => !old.Contains(p))) { Enable(p); p.SendAppearing(); Render(p); }
                }
            }
            finally { refreshing = false; }
        }

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Page, IRenderer> renderers = new System.Runtime.CompilerServices.ConditionalWeakTable<Page, IRenderer>();

        /// <summary>As the platform does for a page it shows: its renderer (the app's exported one) gets the page, then a layout pass.</summary>
        static void Render(Page page)
        {
            if (page is NavigationPage || page is FlyoutPage || page is TabbedPage || page is CarouselPage) return;
            if (!renderers.TryGetValue(page, out var renderer))
            {
                var type = Registrar.Registered.GetHandlerType(page.GetType());
                if (type == null || !typeof(IRenderer).IsAssignableFrom(type)) return;
                renderer = (IRenderer)Activator.CreateInstance(type, Forms.Context);
                renderers.Add(page, renderer);
                renderer.SetElement(page);
            }
            renderer.LayOut();
        }

        static void Release(Page page)
        {
            if (renderers.TryGetValue(page, out var renderer)) { renderers.Remove(page); renderer.Release(); }
        }

        /// <summary>The hardware back button as the platform handles it when the activity passes it on: the top modal or
        /// MainPage gets it; false when nothing handled it (the activity then goes to the background).</summary>
        public static bool SendBackPressed()
        {
            var page = App?.NavigationProxy.ModalStack.LastOrDefault() ?? App?.MainPage;
            var handled = page != null && page.SendBackButtonPressed();
            Headless.RunPending();
            return handled;
        }

        /// <summary>The application's navigation outside any NavigationPage, as Android's platform does it.</summary>
        class GlobalNavigation : INavigation
        {
            readonly List<Page> modals = new List<Page>();
            static Exception NotSupported(string what) => new InvalidOperationException(what + " is not supported globally on Android, please use a NavigationPage.");
            public IReadOnlyList<Page> ModalStack => modals;
            public IReadOnlyList<Page> NavigationStack => new List<Page>();
            public void InsertPageBefore(Page page, Page before) => throw NotSupported("InsertPageBefore");
            public Task<Page> PopAsync() => throw NotSupported("PopAsync");
            public Task<Page> PopAsync(bool animated) => throw NotSupported("PopAsync");
            public Task PopToRootAsync() => throw NotSupported("PopToRootAsync");
            public Task PopToRootAsync(bool animated) => throw NotSupported("PopToRootAsync");
            public Task PushAsync(Page page) => throw NotSupported("PushAsync");
            public Task PushAsync(Page page, bool animated) => throw NotSupported("PushAsync");
            public void RemovePage(Page page) => throw NotSupported("RemovePage");
            public Task<Page> PopModalAsync() => PopModalAsync(true);
            public Task<Page> PopModalAsync(bool animated)
            {
                var page = modals.LastOrDefault();
                if (page == null) throw new InvalidOperationException("No modal page to pop");
                modals.Remove(page);
                Refresh();
                return Task.FromResult(page);
            }
            public Task PushModalAsync(Page page) => PushModalAsync(page, true);
            public Task PushModalAsync(Page page, bool animated)
            {
                modals.Add(page);
                Enable(page);
                Refresh();
                return Task.CompletedTask;
            }
        }
    }
}
