/*
 * Lists the technical activities of a given event and opens a modal detail page for the one
 * tapped. LoadAsync fetches them, falls back to a backup, and swaps in a new list only when the
 * content changed.
 */
using _TALLEMEX.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class AtividadesTecnicasViewModel : BaseViewModel
    {
        public ObservableCollection<AtividadeTecnica> ListaAtividades { get; set; } = new ObservableCollection<AtividadeTecnica>();
        /// <summary>
        /// A new Command is built each time this property is read.
        /// </summary>
        public ICommand DetalheAtividadeCommand => new Command<AtividadeTecnica>(async atividadeTecnica => await DetalheAtividade(atividadeTecnica));

        public AtividadesTecnicasViewModel(Eventos eventoAtual)
        {
            EventoAtual = eventoAtual;
        }

        public async override Task LoadAsync()
        {
            LoadingValues = true;
            var atividadesEvento = await HubService.GetAtividadesTecnicasAsync();
            // If the fetch yields nothing, the last saved backup is read instead.
            if (!atividadesEvento.Any())
            {
                atividadesEvento = serviceBackup.ReadLastBackup<AtividadeTecnica>(true, string.Empty);
            }

            // Comparison uses AtividadeTecnica's default equality and order. An empty current list
            // always reloads, so the placeholder is rebuilt.
            if (!atividadesEvento.SequenceEqual(ListaAtividades)
                || ListaAtividades.Count == 0)
            {
                // A new collection instance replaces the old one, and the auto-property does not
                // notify, hence the explicit OnPropertyChanged below.
                ListaAtividades = new ObservableCollection<AtividadeTecnica>(atividadesEvento);
                if (ListaAtividades.Count == 0)
                {
                    // A single placeholder row carries a translated notice, so the list is never
                    // empty.
                    ListaAtividades.Add(new AtividadeTecnica(string.Empty,
                            TranslateString.TranslateText("Ops! Aparentemente o evento atual não carregou nenhuma atividade ainda. Verifique sua conexão ou tente mais tarde."),
                            string.Empty));
                }

                LoadingValues = false;
                OnPropertyChanged(nameof(ListaAtividades));
            }

        }

        private async Task DetalheAtividade(AtividadeTecnica atividadeTecnica)
        {
            // Null arguments are ignored and no page is pushed.
            if (atividadeTecnica != null)
            {
                await this.PushAsyncModal<AtividadesTecnicasDetailViewModel>(atividadeTecnica, EventoAtual);
            }
        }
    }
}
