/*
 * Page code-behind that exposes its binding context as a typed detail view model.
 */
using _TALLEMEX.ViewModels;

namespace _TALLEMEX.View
{
    public partial class CertificadoDetailPage
    {
        /// <summary>
        /// Yields null when BindingContext is unset or another type, because it uses an as-cast.
        /// </summary>
        CertificadoDetailViewModel ViewModel => BindingContext as CertificadoDetailViewModel;

        public CertificadoDetailPage()
        {
            BindingContext = ViewModel;
            InitializeComponent();
        }
    }
}
