/*
 * Renders Xamarin.Forms pages on Android and, around that, reshapes the activity's shared support
 * toolbar to follow the detail navigation of the app's MainPage. OnElementChanged, OnLayout and
 * Dispose each look up the toolbar by resource id and take the MainPage from the root of the
 * application's navigation stack. They rebuild toolbar items through UpdateToolbarsItens and
 * recolour the bar and status bar through ExecuteBarColor and ExecuteStatusBarColor. They then
 * add, retag or remove toolbar child views tagged "ImageMenu" or "MasterBack" and swap the
 * drawer-arrow icon according to the depth of the detail navigation and modal stacks. Per-renderer
 * flags stop later layout or dispose passes from repeating this work, and notification counts read
 * from backup data are drawn as menu badges by SetBadge.
 */
using Android.Graphics;
using Android.Support.V7.Graphics.Drawable;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Plugin.CurrentActivity;
using System;
using System.Linq;
using _TALLEMEX.Droid.Renderers;
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using _TALLEMEX.View;
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;

[assembly: ExportRenderer(typeof(Page), typeof(BasePageRenderer))]

namespace _TALLEMEX.Droid.Renderers
{
    /// <summary>
    /// Exported for the base Page type, so it serves every page that has no more specific renderer
    /// registered.
    /// </summary>
    public class BasePageRenderer : PageRenderer
    {

        /// <summary>
        /// Set by OnLayout after it handles a detail stack whose top page is not a DetailPage; from
        /// then on OnLayout only calls the base layout.
        /// </summary>
        bool isSetLayoutToolbar;
        /// <summary>
        /// Set by the first Dispose that finds both the toolbar and a MainPage, and never reset, so
        /// Dispose reworks the toolbar at most once per renderer.
        /// </summary>
        bool isSetElementToolbar;
        bool colorchange;

        /// <summary>
        /// Set by OnLayout when it finds the drawer-arrow button while the detail stack has one
        /// page and a modal is open; Dispose then skips all toolbar work.
        /// </summary>
        bool isModal;



        public BasePageRenderer(Android.Content.Context context) : base(context)
        {

        }

        /// <summary>
        /// Reassigned from the current activity at the start of OnElementChanged, OnLayout and
        /// Dispose; SetBadge reads whatever value was stored last and does nothing while it is
        /// null.
        /// </summary>
        Android.Support.V7.Widget.Toolbar ToolbarStack { get; set; }

        /// <summary>
        /// After the base disposal, refreshes the toolbar for whichever page is now on top of the
        /// detail stack, unless this renderer recorded a modal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!isModal)
            {

                ToolbarStack = CrossCurrentActivity.Current.Activity.FindViewById(Resource.Id.toolbar) as Android.Support.V7.Widget.Toolbar;

                if (ToolbarStack != null && !isSetElementToolbar)
                {
                    // Only a MainPage at the root of the application's navigation stack is
                    // handled; any other root leaves the toolbar untouched.
                    var firstPage = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.FirstOrDefault();

                    if (firstPage is MainPage main)
                    {
                        isSetElementToolbar = true;

                        UpdateToolbarsItens(main.Detail.Navigation.NavigationStack.LastOrDefault());

                        ExecuteBarColor(main);
                        ExecuteStatusBarColor(main);

                        // At the detail root with no modal open, strips the "ImageMenu" views that
                        // OnElementChanged adds for deeper pages; walking from the last child
                        // keeps the indices of unvisited children valid after RemoveViewAt.
                        if (main.Detail.Navigation.ModalStack.Count == 0 && main.Detail.Navigation.NavigationStack.Count == 1)
                        {
                            for (int i = ToolbarStack.ChildCount - 1; i >= 0; i--)
                            {
                                var child = ToolbarStack.GetChildAt(i);
                                if (child != null && child.Tag != null)
                                {
                                    if (child.Tag.ToString() == "ImageMenu")
                                    {
                                        ToolbarStack.RemoveViewAt(i);
                                    }
                                }
                            }
                        }

                        // The drawer toggle is recognised as an ImageButton whose drawable is a
                        // DrawerArrowDrawable; once its image is replaced it no longer matches
                        // this test on later passes.
                        for (int i = 0; i < ToolbarStack.ChildCount; i++)
                        {
                            var b = ToolbarStack.GetChildAt(i) as Android.Widget.ImageButton;
                            var dw = b?.Drawable as DrawerArrowDrawable;
                            if (dw != null && main.Detail.Navigation.ModalStack.Count == 0)
                            {
                                // For example, a stack of two pages gives the close icon plus the
                                // "MasterBack" tag, which later removal loops search for; a single
                                // page gets the master icon.
                                if (main.Detail.Navigation.NavigationStack.Count > 1)
                                {
                                    b.Tag = "MasterBack";
                                    b.SetImageDrawable(Xamarin.Forms.Forms.Context.GetDrawable(Resource.Drawable.close_white_px));
                                }
                                else
                                {
                                    b.SetImageDrawable(Xamarin.Forms.Forms.Context.GetDrawable(Resource.Drawable.master_icon_padrao_36px));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every layout pass but does its toolbar work only until isSetLayoutToolbar is
        /// set.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
				ToolbarStack = CrossCurrentActivity.Current.Activity.FindViewById(Resource.Id.toolbar) as Android.Support.V7.Widget.Toolbar;
            if (ToolbarStack != null && !isSetLayoutToolbar)
            {
                var appMain = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.FirstOrDefault();
                MainPage main = appMain as MainPage;
                if (main != null)
                {
                    UpdateToolbarsItens(main.Detail.Navigation.NavigationStack.LastOrDefault());

                    ExecuteBarColor(main);
                    ExecuteStatusBarColor(main);

                    // While a DetailPage is on top, the flag stays false, so each further layout
                    // pass repeats the refresh.
                    if (main.Detail.Navigation.NavigationStack.LastOrDefault().GetType() != typeof(DetailPage))
                        isSetLayoutToolbar = true;

                    // Removing the handler before adding it keeps exactly one subscription even
                    // though this block can run on many layout passes.
                    var appCompatImageView = CrossCurrentActivity.Current.Activity.FindViewById(Resource.Id.toolbar_image_left) as AppCompatImageView;
                    if (appCompatImageView != null)
                    {
                        appCompatImageView.Click -= OnToolbarImageLeftClick;
                        appCompatImageView.Click += OnToolbarImageLeftClick;
                    }

                    if (ToolbarStack != null)
                    {
                        for (int i = 0; i < ToolbarStack.ChildCount; i++)
                        {
                            var button = ToolbarStack.GetChildAt(i) as Android.Widget.ImageButton;
                            var dw = button?.Drawable as DrawerArrowDrawable;

                            // Same icon swap as in Dispose, except that depth one with an open
                            // modal records isModal instead of changing the icon.
                            if (dw != null)
                            {
                                if (main.Detail.Navigation.NavigationStack.Count > 1)
                                {
                                    button.Tag = "MasterBack";
                                    button.SetImageDrawable(Xamarin.Forms.Forms.Context.GetDrawable(Resource.Drawable.close_white_px));
                                }
                                else if (main.Detail.Navigation.ModalStack.Count == 0)
                                {
                                    button.SetImageDrawable(Xamarin.Forms.Forms.Context.GetDrawable(Resource.Drawable.master_icon_padrao_36px));
                                }
                                else
                                {
                                    isModal = true;
                                }
                            }
                        }
                    }

                    var hasCustomVisitCardPage = false;
                    // With a CustomVisitCardPage on top, removes child views tagged "ImageMenu",
                    // "MasterBack" or an empty string, walking backwards; any exception while
                    // removing ends OnLayout at once.
                    if (main.Detail.Navigation.NavigationStack.LastOrDefault() is CustomVisitCardPage customVisitCardPage)
                    {
                        hasCustomVisitCardPage = main.Detail.Navigation.NavigationStack.Where(x => x.GetType() == typeof(CustomVisitCardPage)).Any();
                        if (ToolbarStack != null)
                        {
                            for (int i = ToolbarStack.ChildCount - 1; i >= 0; i--)
                            {
                                try
                                {
                                    var child = ToolbarStack.GetChildAt(i);
                                    if (child != null && child.Tag != null)
                                    {
                                        if (child.Tag.ToString() == "ImageMenu" || child.Tag.ToString() == "MasterBack" || child.Tag.ToString() == string.Empty)
                                        {
                                            ToolbarStack.RemoveViewAt(i);
                                        }
                                    }
                                }
                                catch
                                {
                                    return;
                                }

                            }
                        }
                    }
                    if (main.Detail.Navigation.NavigationStack.LastOrDefault() is CustomVisitCardPage)
                    {
                        // The Where test needs a page of exactly the CustomVisitCardPage type
                        // somewhere in the stack, whereas the is test above also matches derived
                        // types.
                        hasCustomVisitCardPage = main.Detail.Navigation.NavigationStack.Where(x => x.GetType() == typeof(CustomVisitCardPage)).Any();
                        if (ToolbarStack != null)
                        {
                            if (hasCustomVisitCardPage)
                            {
                                for (int i = 0; i <= ToolbarStack.ChildCount; i++)
                                {
                                    var child = ToolbarStack.GetChildAt(i);
                                    if (child != null && child.Tag != null)
                                    {
                                        if (child.Tag.ToString() == "ImageMenu")
                                        {
                                            ToolbarStack.RemoveViewAt(i);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clearing TranslucentStatus and adding DrawsSystemBarBackgrounds is what lets
        /// Window.SetStatusBarColor take effect.
        /// </summary>
        Android.Views.Window GetCurrentWindow()
        {
            var window = CrossCurrentActivity.Current.Activity.Window;

            window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

            return window;
        }


        /// <summary>
        /// Runs when the renderer is given its page: refreshes items and colours, clears old marker
        /// views when no modal is open, and for a detail stack deeper than one page adds a fresh
        /// menu image that opens the drawer.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);

            ToolbarStack = CrossCurrentActivity.Current.Activity.FindViewById(Resource.Id.toolbar) as Android.Support.V7.Widget.Toolbar;
            if (ToolbarStack != null)
            {

                var appMain = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.FirstOrDefault();
                MainPage main = appMain as MainPage;
                if (main != null)
                {
                    UpdateToolbarsItens(main.Detail.Navigation.NavigationStack.LastOrDefault());

                    ExecuteBarColor(main);
                    ExecuteStatusBarColor(main);

                    if (ToolbarStack != null)
                    {
                        if (main.Detail.Navigation.ModalStack.Count == 0)
                        {
                            // Removes both marker tags in reverse order, so each pass starts from
                            // a toolbar with none of this renderer's added views.
                            for (int i = ToolbarStack.ChildCount - 1; i >= 0; i--)
                            {
                                var child = ToolbarStack.GetChildAt(i);
                                if (child != null && child.Tag != null)
                                {
                                    if (child.Tag.ToString() == "ImageMenu" || child.Tag.ToString() == "MasterBack")
                                    {
                                        ToolbarStack.RemoveViewAt(i);
                                    }
                                }
                            }
                        }
                        var appCompatImageView = CrossCurrentActivity.Current.Activity.FindViewById(Resource.Id.toolbar_image_left) as AppCompatImageView;
                        appCompatImageView.Click -= OnToolbarImageLeftClick;
                        appCompatImageView.Click += OnToolbarImageLeftClick;
                        // For example, a stack of a DetailPage and one pushed page with no modal
                        // adds the image; at the root nothing is added.
                        if (main.Detail.Navigation.ModalStack.Count == 0 && main.Detail.Navigation.NavigationStack.Count > 1)
                        {
                            for (int i = 0; i <= ToolbarStack.ChildCount; i++)
                            {
                                var child = ToolbarStack.GetChildAt(i);
                                if (child != null && child.Tag != null)
                                {
                                    if (child.Tag.ToString() == "ImageMenu")
                                    {
                                        ToolbarStack.RemoveViewAt(i);
                                    }
                                }
                            }

                            // The new view is tagged "ImageMenu" so the removal loops in Dispose,
                            // OnLayout and here can find it later.
                            ImageView imageView = new ImageView(ToolbarStack.Context);
                            imageView.Visibility = ViewStates.Visible;
                            imageView.Tag = "ImageMenu";
                            imageView.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.master_icon_padrao_36px));
                            // The handler captures this MainPage instance and opens its drawer by
                            // setting IsPresented.
                            imageView.Click += delegate
                            {
                                main.IsPresented = true;
                            };

                            ToolbarStack.Parent.BringChildToFront(imageView);
                            // The view is added with the toolbar's own LayoutParameters.
                            ToolbarStack.AddView(imageView, ToolbarStack.LayoutParameters);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the drawer of the given master-detail page.
        /// </summary>
        public void ExecuteIspresent(MasterDetailPage master)
        {
            master.IsPresented = true;
        }

        /// <summary>
        /// Pops the detail navigation of the given page back to its root page.
        /// </summary>
        public async System.Threading.Tasks.Task ExecuteRootPage(MasterDetailPage master)
        {
            await master.Detail.Navigation.PopToRootAsync();
        }

        /// <summary>
        /// Being static, the same delegate is removed and added by every renderer instance, so
        /// repeated subscriptions do not pile up; it pops the MainPage detail stack to its root.
        /// </summary>
        private static void OnToolbarImageLeftClick(object sender, EventArgs args)
        {
            if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.FirstOrDefault() is MainPage main)
            {
                main.Detail.Navigation.PopToRootAsync();
            }
        }


        /// <summary>
        /// Places the badge on a menu position chosen from the item's AutomationId: "Mensagem" maps
        /// to 0, "Notificação" to 1 when the menu has more than one item, anything else to 0; a
        /// null or empty value changes nothing.
        /// </summary>
        public void SetBadge(Page page, ToolbarItem item, string value, Xamarin.Forms.Color backgroundColor, Xamarin.Forms.Color textColor)
        {
            if (ToolbarStack != null)
            {

                if (!string.IsNullOrEmpty(value))
                {
                    var countItens = ToolbarStack.Menu.Size();

                    int pos = 0;
                    // For example, with two menu items a "Notificação" item gets position 1; with
                    // one item it falls back to position 0.
                    if (item.AutomationId == "Notificação" && countItens > 1)
                    {
                        pos = 1;
                    }

                    if (item.AutomationId == "Mensagem")
                    {
                        pos = 0;
                    }

                    if (countItens > pos)
                    {
                        var ig = ToolbarStack.Menu.GetItem(pos);
                        // If the chosen item is null, the badge goes on the first menu item
                        // instead.
                        if (ig != null)
                        {
                            BadgeDrawable.SetBadgeText(CrossCurrentActivity.Current.Activity, ig, value, backgroundColor.ToAndroid(), textColor.ToAndroid());
                        }
                        else
                        {
                            ig = ToolbarStack.Menu.GetItem(0);
                            BadgeDrawable.SetBadgeText(CrossCurrentActivity.Current.Activity, ig, value, backgroundColor.ToAndroid(), textColor.ToAndroid());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only acts on a BasePage whose binding context is a BaseViewModel; it builds the two
        /// toolbar items on first use, or refreshes the badges of the existing items.
        /// </summary>
        public void UpdateToolbarsItens(Page page)
        {
            BasePage basePage = page as BasePage;
            if (basePage != null)
            {
                BaseViewModel bm = basePage.BindingContext as BaseViewModel;

                if (bm != null)
                {
                    if (!page.ToolbarItems.Any())
                    {
                        MainPage main = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.FirstOrDefault() as MainPage;
                        if (main != null)
                        {
                            // Clears the items on the master and on the MainPage before this page
                            // gets its own pair.
                            main.Master.ToolbarItems.Clear();
                            main.ToolbarItems.Clear();
                        }

                        ToolbarItem notificationToolbarItem = new ToolbarItem { Order = ToolbarItemOrder.Primary, Priority = 1, AutomationId = "Notificação" };
                        ToolbarItem messageToolbarItem = new ToolbarItem { Order = ToolbarItemOrder.Primary, Priority = 0, AutomationId = "Mensagem" };



                        // If the top page's type name contains "NOTIFICAC" or "MENSAGEM", the
                        // matching item is left without a command, so tapping it on that page does
                        // nothing.
                        if (!page.Navigation.NavigationStack.ToList().LastOrDefault()
                            .GetType().Name.ToUpper().Contains("NOTIFICAC"))
                        {
                            notificationToolbarItem.Command = bm.NotificacaoPageCommand;
                        }

                        if (!page.Navigation.NavigationStack.ToList().LastOrDefault()
                            .GetType().Name.ToUpper().Contains("MENSAGEM"))
                        {
                            messageToolbarItem.Command = bm.MensagemPageCommand;
                        }



                        notificationToolbarItem.IconImageSource = basePage.GetHaveNotificationIcon();
                        messageToolbarItem.IconImageSource = basePage.GetHaveMessageIcon();

                        // The notification item is always added; the message item is added only
                        // when the backed-up Login has a nonzero codigousuario.
                        page.ToolbarItems.Add(notificationToolbarItem);
                        var login = bm.serviceBackup.ReadLastBackup<Login>();
                        if (login.codigousuario != 0)
                        {
                            page.ToolbarItems.Add(messageToolbarItem);
                        }

                        if (notificationToolbarItem != null)
                        {
                            UpdateIconBadgeNotificacao(notificationToolbarItem, page);
                        }
                        if (messageToolbarItem != null)
                        {
                            basePage.UpdateIconBadgeMSG(messageToolbarItem);
                        }

                    }
                    else
                    {
                        // Existing items are taken as notification first and message last; with a
                        // single item, both names refer to the same item.
                        var notificationToolbarItem = page.ToolbarItems.FirstOrDefault();
                        var messageToolbarItem = page.ToolbarItems.LastOrDefault();

                        if (notificationToolbarItem != null)
                        {
                            UpdateIconBadgeNotificacao(notificationToolbarItem, page);
                        }

                        if (messageToolbarItem != null)
                        {
                            basePage.UpdateIconBadgeMSG(messageToolbarItem);
                        }


                    }
                }



            }
        }

        /// <summary>
        /// Counts the backed-up notifications whose VerificaAbertura is true and shows that count
        /// as the badge, including "0", since SetBadge skips only empty text; it always returns 0.
        /// </summary>
        public int UpdateIconBadgeNotificacao(ToolbarItem toolbaritems, Page page)
        {
            BackupService service = new BackupService();
            var listanotifications = service.ReadLastBackup<NotificationsModel>(true, string.Empty);
            if (listanotifications != null)
            {
                if (listanotifications.Count() >= 0)
                {
                    var countOpening = listanotifications.Where(x => x.VerificaAbertura == true).Count();
                    SetBadge(page, toolbaritems, countOpening.ToString(), Xamarin.Forms.Color.Red, Xamarin.Forms.Color.White);
                }
            }
            return 0;
        }

        /// <summary>
        /// Picks the navigation bar colour from the type name of the top detail page's view model,
        /// testing the branches in order so that the first matching substring wins.
        /// </summary>
        public void ExecuteBarColor(MasterDetailPage main)
        {
            NavigationPage navigationPage = main.Detail as NavigationPage;
            BaseViewModel bm = (main.Detail.Navigation.NavigationStack.LastOrDefault()).BindingContext as BaseViewModel;

            if (bm != null && navigationPage != null)
            {
                Xamarin.Forms.Color newColorBar = new Xamarin.Forms.Color();

                // A name containing both "CONFIG" and "NOTIFICA" gets the gray resource, because
                // this test comes first.
                if (bm.GetType().Name.ToUpper().Contains("CONFIG") ||
                    bm.GetType().Name.ToUpper().Contains("CUSTOM") || bm.GetType().Name.ToUpper().Contains("CONTATOS") || bm.GetType().Name.ToUpper().Contains("TROCAR"))

                {
                    newColorBar = (Xamarin.Forms.Color)Application.Current.Resources["GrayBarCollorDefault"];
                }
                else if (bm.GetType().Name.ToUpper().Contains("NOTIFICA"))
                {
                    newColorBar = (Xamarin.Forms.Color)Application.Current.Resources["YelowCollorDefault"];
                }
                else if (bm.GetType().Name.ToUpper().Contains("MENSAGEM"))
                {
                    newColorBar = (Xamarin.Forms.Color)Application.Current.Resources["ChatBlueCollorDefault"];
                }
                else if (bm.GetType().Name.ToUpper().Contains("FRATERNO"))
                {
                    newColorBar = Xamarin.Forms.Color.FromHex("#5BC4F1");
                }
                else if (bm.HubService.EventoAtual() != null && !string.IsNullOrEmpty(bm.HubService.EventoAtual().cortitulos))
                {
                    newColorBar = Xamarin.Forms.Color.FromHex(bm.HubService.EventoAtual().cortitulos);
                }
                else
                {
                    newColorBar = (Xamarin.Forms.Color)Application.Current.Resources["GrayBarCollorDefault"];
                }

                var currentColor = navigationPage.BarBackgroundColor;
                // The colour is only assigned when it differs from the one already on the bar.
                if (currentColor != newColorBar)
                {
                    navigationPage.BarBackgroundColor = newColorBar;
                }
            }
        }

        /// <summary>
        /// On API level 23 and above, posts a main-thread update that colours the status bar from
        /// the detail navigation bar colour.
        /// </summary>
        public void ExecuteStatusBarColor(MasterDetailPage main)
        {
            if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (!(main.Detail is NavigationPage navigationPage)) return;

                    var window = GetCurrentWindow();
                    // Casting StatusBarState.Light, which is 0, sets the decor view's system UI
                    // visibility flags to zero.
                    window.DecorView.SystemUiVisibility = (StatusBarVisibility)StatusBarState.Light;

                    var bar = navigationPage.BarBackgroundColor;
                    // The hex string from ConvertCollor.GetHexString is used with a "#" prefix
                    // only when it has at most six characters; otherwise the fixed fallback colour
                    // is applied.
                    if (navigationPage != null && ConvertCollor.GetHexString(bar).Length <= 6)
                    {
                        window.SetStatusBarColor(Android.Graphics.Color.ParseColor("#" + ConvertCollor.GetHexString(bar)));
                    }
                    else
                    {
                        window.SetStatusBarColor(Android.Graphics.Color.ParseColor("#252525"));
                    }
                });
            }
        }

        /// <summary>
        /// Only Light is used in this class, as the value written to SystemUiVisibility.
        /// </summary>
        public enum StatusBarState
        {
            Light = 0,
            Dark = 1
        }
    }
}
