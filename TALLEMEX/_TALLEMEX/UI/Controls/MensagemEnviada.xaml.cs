/*
 * Sets up a chat cell whose views come from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.UI.Controls
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MensagemEnviada : ChatViewCell
    {
        public MensagemEnviada()
        {
            // Creates the views bound to Texto, DataEnvio and Status.
            InitializeComponent();
        }
    }
}
