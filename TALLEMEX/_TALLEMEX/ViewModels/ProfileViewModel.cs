/*
 * Fills the profile page from the stored personal data. LoadAsync copies fields of the backed-up
 * DadosPessoais into the existing UserDetails instance and sets a fixed role text and event
 * colour. It then raises change notifications and hands off to the base load.
 */
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using System.Threading.Tasks;


namespace _TALLEMEX.ViewModels
{
    public class ProfileViewModel : BaseViewModel
    {
        string lineCountChar;

        public ProfileViewModel()
        {
            UserDetails = new DadosPessoais();
        }

        public DadosPessoais UserDetails { get; }

        public string LineCountChar
        {
            get => lineCountChar;
            set => SetProperty(ref lineCountChar, value);
        }

        public override Task LoadAsync()
        {
            BackupService service = new BackupService();
            DadosPessoais tempUserDetails = service.ReadLastBackup<DadosPessoais>();
            UserDetails.nomeusuario = tempUserDetails.nomeusuario;
            UserDetails.emailusuario = tempUserDetails.emailusuario;
            UserDetails.empresausuario = tempUserDetails.empresausuario;
            // nome takes the badge name, not nomeusuario.
            UserDetails.nome = tempUserDetails.nomecracha;
            UserDetails.cargousuario = "Teste Binding Cargo TI";
            EventColor = "#40BC84";
            OnPropertyChanged("EventColor");
            OnPropertyChanged("UserDetails");
            return base.LoadAsync();
        }

    }
}
