/*
 * Holds one chat contact together with its messages and keeps a second, date-grouped copy of those
 * messages for display. The collection handler copies each message added to Mensagens into
 * MensagensAgrupadas. It puts a separator entry before the message whenever the message's day
 * differs from the neighbouring entry's day. LastMessage and UnreadMessages are computed from
 * Mensagens on every read, so they need no stored state.
 */
using _TALLEMEX.Service;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.ObjectModel;
using System.Linq;
namespace _TALLEMEX.Models
{
    public class Contato : ModelBackup
    {
        public int CodigoUsuario { get; set; }
        public int CodigoDestinatario { get; set; }
        public int CodigoConvidado { get; set; }
        public string Img { get; set; }
        public string NomePessoa { get; set; }
        public string NomeFantasia { get; set; }
        public string CargoPessoa { get; set; }
        public string EmailUsuario { get; set; }
        public string ApelidoPessoa { get; set; }
        public string TipoConvidado { get; set; }
        public string CartaoCor { get; set; }
        /// <summary>
        /// Any TipoConvidado other than exactly "cxo", including null, gives "Pat.png".
        /// </summary>
        public string ImgTipoConvidado
        {
            get
            {
                if (TipoConvidado == "cxo")
                    return "CIO.png";
                return "Pat.png";
            }
        }

        public string TelefoneUsuario { get; set; }
        public string CelularUsuario { get; set; }

        public Mensagem LastMessage
        {
            get
            {
                // Returns a blank new Mensagem instead of null when there are no messages, so
                // callers can read its fields without a null check; otherwise it returns the last
                // item in insertion order.
                return Mensagens.DefaultIfEmpty(new Mensagem()).Last();
            }
        }
        public bool Bloqueado { get; set; }

        public int UnreadMessages
        {
            get
            {
                // Counts only received messages (IsSender false) that are not yet read; three
                // received unread messages plus two sent unread ones give 3.
                return Mensagens.Count(p => p.Lida == false && p.IsSender == false);
            }
        }

        public string NomeEvento { get; set; }

        public ObservableCollection<Mensagem> Mensagens { get; set; } = new ObservableCollection<Mensagem>();

        public ObservableCollection<Mensagem> MensagensAgrupadas { get; set; } = new ObservableCollection<Mensagem>();
        public int CodigoEvento { get; set; }

        //estou fazendo esse nogócio pra atualizar a lista no chat
        //infelizmente eu não consegui fazer o bind da collection dessa classe
        public Contato()
        {
            Mensagens.CollectionChanged += fcm;
            Xamarin.Forms.MessagingCenter.Subscribe<Mensagem>(this, "UnreadMessages", (sender) =>
            {

            });
        }



        /// <summary>
        /// Mirrors additions only, so removals and resets of Mensagens leave MensagensAgrupadas as
        /// it is. On iOS the grouped list is built newest-first by inserting at index 0; elsewhere
        /// it is built oldest-first by appending. The entry compared against is therefore the first
        /// one on iOS and the last one elsewhere.
        /// </summary>
        private void fcm(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Mensagem item in e.NewItems)
                {
                    Mensagem mensagem = new Mensagem();
                    if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                    {
                        mensagem = MensagensAgrupadas.DefaultIfEmpty(new Mensagem()).First();
                    }
                    else
                    {
                        mensagem = MensagensAgrupadas.DefaultIfEmpty(new Mensagem()).Last();
                    }
                    // With an empty grouped list the blank default has DataEnvio of
                    // DateTime.MinValue, so the first message always gets a separator unless it is
                    // dated on that very day.
                    DateTime? dataenvio = mensagem?.DataEnvio.Date;
                    DateTime dataAtualMensagem = item.DataEnvio.Date;
                    if (dataenvio != dataAtualMensagem)
                    {
                        // A separator is marked by IdMensagem -1 and carries the new day's date.
                        // On Android, adding messages dated 5, 5 and 6 yields [sep 5, m1, m2, sep
                        // 6, m3]. The item itself is added right after, so the next message of the
                        // same day compares equal and gets no separator.
                        Mensagem mensagemNova = new Mensagem()
                        {
                            DataEnvio = item.DataEnvio,
                            IdMensagem = -1,
                        };

                        if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                        {
                            MensagensAgrupadas.Insert(0, mensagemNova);
                        }
                        else
                        {
                            MensagensAgrupadas.Add(mensagemNova);
                        }
                    }

                    if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                    {
                        MensagensAgrupadas.Insert(0, item);
                    }
                    else
                    {
                        MensagensAgrupadas.Add(item);
                    }
                }
            }
        }
    }
}
