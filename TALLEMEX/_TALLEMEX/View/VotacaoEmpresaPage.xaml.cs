/*
 * Keeps the view model's vote list in step with the page's radio buttons: checking one adds its
 * competitor, tagged with its group and a category code, and unchecking removes it. A competitor
 * can sit in the list once, so it can count in only one category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VotacaoEmpresaPage : BasePage
    {
        private VotacaoEmpresaViewModel ViewModel => BindingContext as VotacaoEmpresaViewModel;

        public VotacaoEmpresaPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }

        /// <summary>
        /// Checking a radio in a group also unchecks the group's previous radio, whose event then
        /// removes that competitor.
        /// </summary>
        private async void RadioButton_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var radio = (RadioButton)sender;
            var concorrente = ((RadioButton)sender).BindingContext as Models.Concorrente;
            if(radio.IsChecked)
            {
                if (ViewModel.ListaVotos.Contains(concorrente))
                {
                    await ViewModel.DisplayAlertApp("Aviso", "Não é permitido votar na mesma empresa em mais de uma categoria. Selecione outra empresa.", "Ok" );
                    // Unchecking here fires this handler again with IsChecked false, and the group
                    // check below keeps the competitor's entry from its other category.
                    radio.IsChecked = false;
                    return;
                }
                concorrente.GroupName = radio.GroupName;
                // A group name not listed leaves the competitor's categoriavoto as it was, yet it
                // is still added.
                switch (radio.GroupName)
                {
                    case "votacaoempresadestaque":
                        concorrente.categoriavoto = 105;
                        break;

                    case "votacaodestaqueinovacao":
                        concorrente.categoriavoto = 3158;
                        break;

                    case "votacaodestaqueshowcase":
                        concorrente.categoriavoto = 3159;
                        break;

                    case "votacaonotabileinovacao":
                        concorrente.categoriavoto = 3160;
                        break;

                    case "votacaonotabilenetworking":
                        concorrente.categoriavoto = 3161;
                        break;

                    case "votacaonotabileshowcase":
                        concorrente.categoriavoto = 3162;
                        break;

                    default:
                        break;
                }
                ViewModel.ListaVotos.Add(concorrente);
            }
            else if (concorrente.GroupName == radio.GroupName)
            {
                // This runs only when the radio being unchecked is the one whose group the
                // competitor was stored under.
                ViewModel.ListaVotos.Remove(concorrente);
            }
        }
    }
}
