/*
 * Page that, when shown, passes its navigation to the EmpresasParceirasViewModel binding context,
 * waits for it to load, then calls SaveUsabilityUserApp.
 */
using _TALLEMEX.Helpers;
using _TALLEMEX.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmpresasParceirasPage : BasePage
    {
        EmpresasParceirasViewModel ViewModel => BindingContext as EmpresasParceirasViewModel;

        public EmpresasParceirasPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }

        protected async override void OnAppearing()
        {
            if (ViewModel == null)
                return;

            // Assigned before LoadAsync so the view model already holds this page's navigation
            // while it loads.
            ViewModel.Navigation = Navigation;

            await ViewModel.LoadAsync();

            SaveUsabilityUserApp();
        }
    }
}
