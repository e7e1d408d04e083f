/*
 * Loads the news list from HubService and falls back to the saved backup when the server returns
 * nothing. When both are empty it shows a single placeholder item. Tapping an item pushes
 * NoticiasDetailViewModel with that item.
 */
using _TALLEMEX.Abstractions;
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using _TALLEMEX.View;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class NoticiasViewModel : BaseViewModel
    {
        #region TemplateValues
        public ObservableCollection<DataMateria> NoticiasEvento { get; set; } = new ObservableCollection<DataMateria>();
        #endregion

        #region Command's
        public ICommand ShowNoticiaCommand => new Command<DataMateria>(async (DataMateria noticia) => await ShowNoticia(noticia));

        #endregion

        #region Methods_Public

        public async Task ShowNoticia(DataMateria noticia)
        {
            if(noticia != null)
            {
                await PushAsync<NoticiasDetailViewModel>(noticia);
            }
        }

        public override async Task LoadAsync()
        {
            IEnumerable<DataMateria> noticias = await HubService.GetCasesSucessoAsync("");

            // An empty server result means the saved list is used instead.
            if(noticias.Count() == 0)
            {
                noticias = serviceBackup.ReadLastBackup<DataMateria>(true);
            }
            
            // The collection is replaced only when the items differ by element equality or the
            // list is empty, so a reload with the same items leaves the view alone.
            if(!noticias.SequenceEqual(NoticiasEvento) || NoticiasEvento.Count == 0)
            {
                NoticiasEvento = new ObservableCollection<DataMateria>(noticias);
                if(NoticiasEvento.Count == 0)
                {
                    // Placeholder for when neither source had news; it has a bundled image and
                    // repeats its message as the body, so tapping it still opens a detail page.
                    NoticiasEvento.Add(new DataMateria 
                    { 
                        titulomateria = "Nenhuma Notícia cadastrada.",
                        chamadamateria = "Ops! Aparentemente o evento atual não carregou nenhuma notícia ainda. Verifique sua conexão ou tente mais tarde.",
                        imagem = "generica.png",
                        materiacomimagem = true,
                        textomateria = "Ops! Aparentemente o evento atual não carregou nenhuma notícia ainda. Verifique sua conexão ou tente mais tarde."
                    });
                }
                // Raised by hand because the property has a plain setter and the collection was
                // replaced.
                OnPropertyChanged("NoticiasEvento");
            }
        }

        #endregion
    }
}
