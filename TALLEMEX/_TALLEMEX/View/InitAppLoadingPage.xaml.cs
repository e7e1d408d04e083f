/*
 * Code-behind for a white page that only shows an always-visible, centred loading control.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InitAppLoadingPage : ContentPage
    {
        #region Constructors

        public InitAppLoadingPage()
        {
            InitializeComponent();
        }

        #endregion
    }
}
