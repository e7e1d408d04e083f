/*
 * Picks the chat row for a message: MensagemEnviada for the user's own messages, MensagemRecebida
 * for the others', and a date header for the marker rows (IdMensagem -1) between days.
 */
using _TALLEMEX.Models;
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class MensagemDataTemplateSelector : DataTemplateSelector
    {
        readonly DataTemplate enviada = new DataTemplate(typeof(MensagemEnviada));
        readonly DataTemplate recebida = new DataTemplate(typeof(MensagemRecebida));
        readonly DataTemplate data = new DataTemplate(() =>
        {
            var label = new Label { HorizontalOptions = LayoutOptions.Center, FontSize = 12, TextColor = Color.Gray };
            label.SetBinding(Label.TextProperty, new Binding("DataEnvio", stringFormat: "{0:dd/MM/yyyy}"));
            return new ViewCell { View = label };
        });

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var mensagem = (Mensagem)item;
            if (mensagem.IdMensagem == -1)
                return data;
            return mensagem.IsSender ? enviada : recebida;
        }
    }
}
