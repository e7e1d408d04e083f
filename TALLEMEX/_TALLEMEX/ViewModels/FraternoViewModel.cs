/*
 * Loads the signed-in user's Fraterno points and category and shows them as a points label, a name
 * and five heart images. It also offers one command that closes the page and another that opens
 * the Fraterno web page. LoadAsync fetches the ranking from HubService and falls back to the last
 * stored backup, then to an empty Fraterno. Personal data comes only from the backup. The category
 * value from 0 to 5 decides how many of the five hearts are lit. The pontosUsuario field is filled
 * by the constructor and replaced by LoadAsync.
 */
using _TALLEMEX.Models;
using _TALLEMEX.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class FraternoViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds the ranking data behind the labels. It is set to an empty Fraterno at
        /// construction, so it is not null before LoadAsync replaces it.
        /// </summary>
        Fraterno pontosUsuario;

        private string usuarioAtual;
        public string UsuarioAtual
        {
            get { return usuarioAtual; }
            set { SetProperty(ref usuarioAtual, value); }
        }

        private string pontuacao;
        public string Pontuacao
        {
            get { return pontuacao; }
            set { SetProperty(ref pontuacao, value); }
        }

        /// <summary>
        /// Coracao1 to Coracao5 hold image file names for the five heart slots, each either the on
        /// or the off image.
        /// </summary>
        private string coracao1;
        public string Coracao1
        {
            get { return coracao1; }
            set { SetProperty(ref coracao1, value); }
        }

        private string coracao2;
        public string Coracao2
        {
            get { return coracao2; }
            set { SetProperty(ref coracao2, value); }
        }

        private string coracao3;
        public string Coracao3
        {
            get { return coracao3; }
            set { SetProperty(ref coracao3, value); }
        }

        private string coracao4;
        public string Coracao4
        {
            get { return coracao4; }
            set { SetProperty(ref coracao4, value); }
        }

        private string coracao5;
        public string Coracao5
        {
            get { return coracao5; }
            set { SetProperty(ref coracao5, value); }
        }

        private ICommand fecharCommand;
        public ICommand FecharCommand
        {
            // The command is built on first read and cached, so later bindings get the same
            // instance.
            get { return fecharCommand ?? (fecharCommand = new Command(async () => await ExecutefecharCommand())); }
        }
        async Task ExecutefecharCommand()
        {
            await Navigation.PopAsync();
        }

        private ICommand showInfoFraternoCommand;
        public ICommand ShowInfoFraternoCommand
        {
            get { return showInfoFraternoCommand ?? (showInfoFraternoCommand = new Command(async () => await ExecuteInfoFraternoCommand())); }
        }
        async Task ExecuteInfoFraternoCommand()
        {
            // The returned value is treated as the user's consent; nothing further happens unless
            // it is true.
            var leaveApp = await DisplayAlertApp("Aviso", "Você será redirecionado para a pagina web do Fraterno, Tem certeza que deseja sair do app?", "OK", "Cancelar");

            if (leaveApp)
            {
                // Connectivity is checked only after the user agrees; without a connection a
                // one-button alert is shown and no page opens.
                if (await ConnectionsService.VerifyConnect())
                {
                    Device.OpenUri(new System.Uri("http://portal.example/fraterno/"));
                }
                else
                {
                    await DisplayAlertApp("Aviso", "Você não possui conexão ativa com a internet, tente novamente mais tarde.", "Ok");
                }
            }

            
        }


        public FraternoViewModel()
        {
            pontosUsuario = new Fraterno();

        }

        public override async Task LoadAsync()
        {

            LoadingValues = true;

            // The fetched ranking replaces whatever the field held from construction or an earlier
            // load.
            pontosUsuario = await HubService.GetFraternoUserRankingAsync();

            // The null-conditional makes both a null result and a result without premiacoesUsuario
            // take the backup path; the final fallback to new Fraterno keeps the field non-null
            // for the checks below.
            if (pontosUsuario?.premiacoesUsuario == null)
            {
                pontosUsuario = serviceBackup.ReadLastBackup<Fraterno>() ?? new Fraterno();
            }

            // Personal data is read only from the backup and may be null.
            var dadosPessoaisUsuario = serviceBackup.ReadLastBackup<DadosPessoais>();

            // The alert appears only when personal data is missing and both pontos and categoria
            // are zero; otherwise values are shown even if the name is null.
            if (dadosPessoaisUsuario == null && pontosUsuario.pontos == 0 && pontosUsuario.categoria == 0)
            {
                await DisplayAlertApp("Atenção", "Não foi possivel encontrar sua pontuação em nossos registros! Verifique sua conexão ou tente mais tarde.", "OK");
            }
            else
            {

                // For example, pontos 120 gives the translated label followed by " 120".
                Pontuacao = TranslateString.TranslateText("Pontos já acumulados:") + " " + pontosUsuario.pontos.ToString();
                // UsuarioAtual is null when no personal data backup exists.
                UsuarioAtual = dadosPessoaisUsuario?.nomecracha;

                // Category n lights the first n hearts; for example, categoria 3 sets hearts 1 to
                // 3 on and 4 to 5 off. A value outside 0 to 5 matches no branch and leaves the
                // hearts as they were.
                if (pontosUsuario.categoria == 0)
                {
                    Coracao1 = "coracao_off.png";
                    Coracao2 = "coracao_off.png";
                    Coracao3 = "coracao_off.png";
                    Coracao4 = "coracao_off.png";
                    Coracao5 = "coracao_off.png";
                }
                if (pontosUsuario.categoria == 1)
                {
                    Coracao1 = "coracao_on.png";
                    Coracao2 = "coracao_off.png";
                    Coracao3 = "coracao_off.png";
                    Coracao4 = "coracao_off.png";
                    Coracao5 = "coracao_off.png";
                }
                if (pontosUsuario.categoria == 2)
                {
                    Coracao1 = "coracao_on.png";
                    Coracao2 = "coracao_on.png";
                    Coracao3 = "coracao_off.png";
                    Coracao4 = "coracao_off.png";
                    Coracao5 = "coracao_off.png";
                }
                if (pontosUsuario.categoria == 3)
                {
                    Coracao1 = "coracao_on.png";
                    Coracao2 = "coracao_on.png";
                    Coracao3 = "coracao_on.png";
                    Coracao4 = "coracao_off.png";
                    Coracao5 = "coracao_off.png";
                }
                if (pontosUsuario.categoria == 4)
                {
                    Coracao1 = "coracao_on.png";
                    Coracao2 = "coracao_on.png";
                    Coracao3 = "coracao_on.png";
                    Coracao4 = "coracao_on.png";
                    Coracao5 = "coracao_off.png";
                }
                if (pontosUsuario.categoria == 5)
                {
                    Coracao1 = "coracao_on.png";
                    Coracao2 = "coracao_on.png";
                    Coracao3 = "coracao_on.png";
                    Coracao4 = "coracao_on.png";
                    Coracao5 = "coracao_on.png";
                }

            }


            

            // Cleared after either branch, so the loading flag drops even when only the alert was
            // shown.
            LoadingValues = false;





        }



    }
}
