/*
 * The rest of RecuperarSenhaViewModel: the colour of the recovery warning.
 */
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public partial class RecuperarSenhaViewModel
    {
        private Color avisoCor;
    }
}
