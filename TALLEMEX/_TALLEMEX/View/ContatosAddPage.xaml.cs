/*
 * Code-behind for a popup page that takes its view model from the binding context and closes every
 * open popup when back is pressed.
 */
using System;
using _TALLEMEX.ViewModels;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContatosAddPage : PopupPage
    {
        /// <summary>
        /// Null whenever the binding context is absent or of another type, because it uses an
        /// as-cast.
        /// </summary>
        ContatosAddViewModel ViewModel => BindingContext as ContatosAddViewModel;
        public ContatosAddPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }
        protected override bool OnBackButtonPressed()
        {
            try
            {
                // The returned task is not awaited, so this method returns at once.
                PopupNavigation.Instance?.PopAllAsync(true);
            }
            catch (Exception ex)
            {
                { System.Console.WriteLine("ËRRO POPPOPUP OK =>" + ex.Message); return false; }
            }
            return false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
