/*
 * Builds a chat cell from compiled XAML that binds Texto and DataEnvio from its binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.UI.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MensagemRecebida : ChatViewCell
    {
        public MensagemRecebida()
        {
            // Creates the XAML-declared bubble and time label; without it the cell is empty.
            InitializeComponent();
        }
    }
}
