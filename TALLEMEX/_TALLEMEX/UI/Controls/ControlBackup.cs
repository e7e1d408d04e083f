/*
 * Fills the offline backups: the signed-in user's personal data, and the lists of an event when it
 * becomes the current one. Each HubApiService call writes its own backup.
 */
using System.Threading.Tasks;
using _TALLEMEX.Models;
using _TALLEMEX.Service;

namespace _TALLEMEX.UI.Controls
{
    public class ControlBackup
    {
        public async Task WriteBackupUserDetailApp(Models.Login login)
        {
            var hubService = new HubApiService() { UserDetail = login };
            await hubService.GetDadosPessoaisAsync();
        }

        /// <summary>
        /// An event that has begun: its agenda, activities, guests, sponsors, news and lodging.
        /// </summary>
        public async Task GetBackupListsEventFromApp(Eventos evento)
        {
            var hubService = new HubApiService(evento);
            await hubService.GetAgendaUserAsync(0);
            await hubService.GetActivitiesAsync();
            await hubService.GetParticipantesAsync();
            await hubService.GetPatrocinadoresAgrupadosAsync();
            await hubService.GetCasesSucessoAsync();
            await hubService.GetInformacaoEventosAsync();
            await hubService.GetDataHospedagemAsync();
        }

        /// <summary>
        /// An event still to come: what is known before it begins, its information and lodging.
        /// </summary>
        public async Task GetBackupListsEventFromNextEventsApp(Eventos evento)
        {
            var hubService = new HubApiService(evento);
            await hubService.GetInformacaoEventosAsync();
            await hubService.GetDataHospedagemAsync();
        }
    }
}
