/*
 * Shows the saved personal data: LoadAsync reads the last DadosPessoais backup into MeusDados,
 * whose setter raises the change, and finishes synchronously.
 */
using _TALLEMEX.Models;
using Xamarin.Forms;
using _TALLEMEX.View;
using System.Threading.Tasks;
using _TALLEMEX.Service;
using System.Net.Http;
using Newtonsoft.Json;
using _TALLEMEX.UI.Util;
using _TALLEMEX.Abstractions;
using static _TALLEMEX.ViewModels.InformacoesViewModel;
using System.Timers;
using _TALLEMEX.Services;

namespace _TALLEMEX.ViewModels
{
    class MeusDadosViewModel : BaseViewModel
    {
        #region Variables
        public DadosPessoais meusdados;
        #endregion

        #region TemplateValues
        public DadosPessoais MeusDados
        {
            get => meusdados;
            set
            {
                SetProperty(ref meusdados, value);
            }
        }
        #endregion

        #region Methods_Public

        public override Task LoadAsync()
        {
            LoadingValues = true;
            // A new BackupService is created here instead of using the inherited serviceBackup;
            // LoadingValues is true only while it reads.
            BackupService serviceBackup = new BackupService();
            MeusDados = serviceBackup.ReadLastBackup<DadosPessoais>();
            LoadingValues = false;
            return Task.CompletedTask;
        }

        #endregion
    }
}
