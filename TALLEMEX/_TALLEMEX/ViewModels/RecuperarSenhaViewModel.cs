/*
 * Backs the password-recovery screen. RecuperarSenhaCommand sends the typed email to the recovery
 * service, then either hides the form or shows a not-found warning, and VoltarLoginCommand
 * navigates to the login page. Both commands check IsEnabled, which each action clears while it
 * runs.
 */
using System;
using System.Threading.Tasks;
using _TALLEMEX.Service;
using _TALLEMEX.View;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public partial class RecuperarSenhaViewModel : BaseViewModel
    {
        private bool isVisibleRecuperar = true;

        private string placeHolderEmail;

        private string email;

        private string aviso;

        public Command VoltarLoginCommand { get; }

        public Command RecuperarSenhaCommand { get; }

        public string PlaceHolderEmail
        {
            get
            {
                return placeHolderEmail;
            }
            set
            {
                SetProperty(ref placeHolderEmail, value, "PlaceHolderEmail");
            }
        }

        public string Email
        {
            get
            {
                return email;
            }
            set
            {
                SetProperty(ref email, value, "Email");
            }
        }

        public string Aviso
        {
            get
            {
                return aviso;
            }
            set
            {
                SetProperty(ref aviso, value, "Aviso");
            }
        }

        private Color avisoCor;

        public Color AvisoCor
        {
            get
            {
                return avisoCor;
            }
            set
            {
                SetProperty(ref avisoCor, value, "AvisoCor");
            }
        }

        public bool IsVisibleRecuperar
        {
            get
            {
                return isVisibleRecuperar;
            }
            set
            {
                SetProperty(ref isVisibleRecuperar, value, "IsVisibleRecuperar");
            }
        }

        public RecuperarSenhaViewModel()
        {
            // The placeholder is whatever TranslateString.traducao holds after its Text has been
            // set to the example address.
            TranslateString.Text = "email@suaempresa.com.br";
            PlaceHolderEmail = TranslateString.traducao;
            VoltarLoginCommand = new Command(async delegate
            {
                await VoltarLogin();
            }, () => IsEnabled);
            RecuperarSenhaCommand = new Command(async delegate
            {
                await RecuperarSenha();
            }, () => IsEnabled);
        }

        private async Task RecuperarSenha()
        {
            // IsEnabled is cleared first, so both commands' CanExecute returns false while the
            // request runs.
            IsEnabled = false;
            LoadingValues = true;
            // The warning is cleared before each attempt, so an earlier failure message does not
            // stay on screen.
            Aviso = string.Empty;
            HubApiService hubAPI = new HubApiService();
            // Email is sent exactly as typed. A true reply hides the form; a false reply keeps the
            // form and shows the warning.
            if (await hubAPI.PostRecoveryEmail(Email))
            {
                IsVisibleRecuperar = false;
            }
            else
            {
                Aviso = "Não foi encontrado este e-mail\nem nosso banco de dados.";
            }
            IsEnabled = true;
            LoadingValues = false;
        }

        private async Task VoltarLogin()
        {
            IsEnabled = false;
            LoadingValues = true;
            // The flags are only restored after the push completes.
            await this.PushAsync<LoginViewModel>();
            IsEnabled = true;
            LoadingValues = false;
        }
    }
}
