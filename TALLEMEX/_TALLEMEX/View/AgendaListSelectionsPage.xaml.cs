/*
 * A popup page that keeps the AgendaViewModel passed to its constructor and acts on it from a
 * click handler. The back button clears the whole popup stack. The handler uses the view model's
 * LoadingValues flag as a busy guard and closes every open popup. When Tipoagenda is not 1, it
 * also sets it to 1 and awaits LoadAsync.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgendaListSelectionsPage : PopupPage
    {
        /// <summary>
        /// Set once by the constructor; the click handler reads and writes its LoadingValues and
        /// Tipoagenda.
        /// </summary>
        public ViewModels.AgendaViewModel AgendaViewModel;

        #region constructor

        public AgendaListSelectionsPage(ViewModels.AgendaViewModel agendaViewModel)
        {
            InitializeComponent();

            AgendaViewModel = agendaViewModel;
        }

        #endregion constructor

        #region Animations

        /// <summary>
        /// Runs after the XAML scale-in animation (400 ms from scale 0.2) finishes, bringing the
        /// content to full opacity.
        /// </summary>
        protected override async void OnAppearingAnimationEnd()
        {
            await Content.FadeTo(1);
        }

        protected override async void OnDisappearingAnimationBegin()
        {
            await Content.FadeTo(0);
        }

        #endregion Animations

        #region Methods

        /// <summary>
        /// Pops every open popup, not only this one. PopAllAsync is not awaited, so the catch sees
        /// only exceptions thrown before its task is returned.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            try
            {
                PopupNavigation.Instance?.PopAllAsync(true);
                return false;
            }
            catch (Exception e)
            {
                System.Console.WriteLine($"ËRRO POPPOPUP OK =>" + e.Message + "");
                return false;
            }

        }

        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }

        #endregion Methods

        #region Eventos

        private async void ButtonMedium_Clicked_1AgendaAcompanhante(object sender, EventArgs e)
        {
            // A click that arrives while LoadingValues is true does nothing, so two quick clicks
            // cannot start two pops or reloads.
            if (!AgendaViewModel.LoadingValues)
            {
                AgendaViewModel.LoadingValues = true;

                if (AgendaViewModel.Tipoagenda == 1)
                {
                    try
                    {
                        // Pops only when the stack holds at least one popup, so an empty or null
                        // stack is skipped.
                        if (PopupNavigation.Instance?.PopupStack != null && PopupNavigation.Instance.PopupStack.Count() > 0)
                        {
                            await PopupNavigation.Instance?.PopAllAsync();
                        }
                    }
                    catch (Exception exc)
                    {
                        System.Console.WriteLine($"ËRRO POPPOPUP OK =>" + exc.Message + "");
                        // If the pop throws, the handler clears the flag and returns at this point.
                        AgendaViewModel.LoadingValues = false;
                        return;
                    }

                }
                else
                {
                    try
                    {
                        if (PopupNavigation.Instance?.PopupStack != null && PopupNavigation.Instance.PopupStack.Count() > 0)
                        {
                            await PopupNavigation.Instance?.PopAllAsync();
                        }
                    }
                    catch (Exception exc)
                    {
                        System.Console.WriteLine($"ËRRO POPPOPUP OK =>" + exc.Message + "");
                        AgendaViewModel.LoadingValues = false;
                        return;
                    }

                    // The type is switched only after the popups are closed. The reload is awaited
                    // before LoadingValues is cleared, so the guard covers the whole load.
                    AgendaViewModel.Tipoagenda = 1;
                    await AgendaViewModel.LoadAsync();
                }
                AgendaViewModel.LoadingValues = false;
            }
        }

        #endregion Eventos
    }
}
