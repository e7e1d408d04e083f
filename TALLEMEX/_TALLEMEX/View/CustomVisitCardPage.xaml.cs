/*
 * Sets up a visit card page that hides the navigation bar and back button and swallows the
 * hardware back press. Each time it appears, it hands its width and navigation to its view model
 * and awaits the view model's load. Then, unless the top page of the stack has exactly two toolbar
 * items, it clears its own toolbar and the root MainPage's toolbars. It also exposes two XAML
 * switches as public fields.
 */
using _TALLEMEX.ViewModels;
using FFImageLoading.Forms;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomVisitCardPage : BasePage
    {
        #region "--properties--"
        /// <summary>
        /// Public handles to the XAML-named switches, assigned in the constructor once
        /// InitializeComponent has created them.
        /// </summary>
        public Switch ExchangeemailacceptSwitch;
        public Switch ExchangetelefoneacceptSwitch;

        /// <summary>
        /// Null whenever the binding context is unset or of another type, so OnAppearing checks for
        /// null before using it.
        /// </summary>
        CustomVisitCardViewModel ViewModel { get => BindingContext as CustomVisitCardViewModel; }
        #endregion

        #region "--construtor--"
        public CustomVisitCardPage()
        {
            InitializeComponent();

            BindingContext = ViewModel;


            ExchangetelefoneacceptSwitch = exchangetelefoneacceptSwitch;
            ExchangeemailacceptSwitch = exchangeemailacceptSwitch;
            NavigationPage.SetHasNavigationBar(this, false);

        }
        #endregion

        #region "--override--"
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the hardware back button cannot
            // pop this page.
            return true;
        }

        protected override async void OnAppearing()
        {
            if (ViewModel == null)
                return;

            NavigationPage.SetBackButtonTitle(this, "");
            NavigationPage.SetHasBackButton(this, false);


            // Before the first layout pass, Xamarin.Forms reports Width as -1, so the view model
            // may receive that value.
            ViewModel.RelativeListNotification = this.Width;
            ViewModel.Navigation = Navigation;

            await ViewModel.LoadAsync();

            if (Navigation != null)
            {
                if (Navigation.NavigationStack.Count() > 0)
                {
                    // Toolbars are cleared only when the top page does not hold exactly two items;
                    // a top page with two items leaves every toolbar untouched.
                    if (Navigation.NavigationStack.ToList().Last().ToolbarItems.Count() != 2)
                    {
                        this.ToolbarItems.Clear();

                        // The check uses the runtime type name, so a subclass whose name contains
                        // MAIN or MASTER skips clearing the root page's toolbars.
                        if (!this.GetType().Name.ToUpper().Contains("MAIN") && !this.GetType().Name.ToUpper().Contains("MASTER"))
                        {
                            var mainPage = Application.Current.MainPage;
                            if (mainPage.Navigation != null)
                            {
                                if (mainPage.Navigation.NavigationStack.Count() > 0)
                                {
                                    // Only a MainPage at the root of the application's navigation
                                    // stack has its detail, master and own toolbars emptied.
                                    var actualpage = mainPage.Navigation.NavigationStack.First();
                                    if (actualpage is MainPage)
                                    {
                                        var mainpage = actualpage as MainPage;
                                        mainpage.Detail.ToolbarItems.Clear();
                                        mainpage.Master.ToolbarItems.Clear();
                                        mainpage.ToolbarItems.Clear();
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
