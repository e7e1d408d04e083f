/*
 * Shows a card-customization page that, while visible, turns off the master-detail swipe gesture
 * and loads its view model. On disappearing it turns the gesture back on and resets the detail
 * navigation bar colour from the main view model's event colour, falling back to black.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _TALLEMEX.UI.Controls;
using _TALLEMEX.ViewModels;
using Plugin.Multilingual;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomizedCardPage : BasePage
    {
        /// <summary>
        /// Null whenever BindingContext is not a CustomizedCardViewModel, which makes OnAppearing
        /// stop early.
        /// </summary>
        private CustomizedCardViewModel ViewModel => BindingContext as CustomizedCardViewModel;
        public Frame CustomWhiteFrame;
        public Frame CustomBlackFrame;
        private List<Color> colorCard;
        public CustomizedCardPage()
        {
            InitializeComponent();
            ExecuteOpenCardCustomized();
            BindingContext = ViewModel;
            // Exposes the XAML-named selection frames through public fields.
            CustomWhiteFrame = WhiteSelectionFrame;
            CustomBlackFrame = BlackSelectionFrame;
        }

        void ExecuteOpenCardCustomized()
        {
           colorCard = new List<Color>();
        }

        protected async override void OnAppearing()
        {
            // The null-conditional call lets the gesture step be skipped, rather than throw, when
            // there is no view model.
            var masterPage = ViewModel?.GetMaster();

            if (masterPage != null)
                masterPage.IsGestureEnabled = false;

            if (ViewModel == null)
                return;

            // Navigation must be set before LoadAsync so that the view model can navigate from
            // this page.
            ViewModel.Navigation = Navigation;
            await ViewModel.LoadAsync();


            // When a CustomVisitCardPage is already on the stack, every toolbar item on this page
            // is removed.
            if (Navigation.NavigationStack.Any(x => x.GetType() == typeof(CustomVisitCardPage)))
            {
                ToolbarItems.Clear();
            }
        }

        protected override void OnDisappearing()
        {
            Page mainPage = Application.Current.MainPage;
            MasterDetailPage menu = ViewModel?.GetMaster();

            if (menu != null)
            {
                menu.IsGestureEnabled = true;
            }

            // The Count check ensures Last() below has an element and does not throw.
            if (mainPage != null && mainPage.Navigation != null && mainPage.Navigation.NavigationStack.Count() > 0)
            {
                MasterDetailPage master = mainPage.Navigation.NavigationStack.Last() as MasterDetailPage;

                if (master != null)
                {
                    var _detailPage = master.Detail as NavigationPage;

                    if (_detailPage != null)
                    {
                        var viewModel = master.BindingContext as MainViewModel;

                        if (viewModel != null)
                        {
                            if (!String.IsNullOrEmpty(viewModel.EventColor))
                            {
                                // For example, an EventColor of "#FF0000" makes the bar red, while
                                // null or "" leads to Color.Black.
                                _detailPage.BarBackgroundColor = Color.FromHex(viewModel.EventColor);
                            }
                            else
                                _detailPage.BarBackgroundColor = Color.Black;
                        }
                    }
                }
            }

            base.OnDisappearing();
        }
    }
}
