/*
 * Drives the participant-report screen. LoadAsync decides whether the download button is offered
 * and which message is shown, using a stored download record, the user's agenda and the event
 * dates. The download command fetches the guest report, saves it as an .xlsx file, opens the share
 * sheet and records the download. Both methods use one serviceBackup entry, keyed by the event
 * code followed by the guest code, so a recorded download disables the button on later loads.
 * LoadingValues keeps the command from running twice at once.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using _TALLEMEX.UI.Controls;
using _TALLEMEX.Models;
using Xamarin.Forms;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Xamarin.Essentials;

namespace _TALLEMEX.ViewModels
{
    public class MailingViewModel : BaseViewModel
    {
        /// <summary>
        /// Bound to whether the download button can be used; it is set false after a download and
        /// by LoadAsync outside the allowed window.
        /// </summary>
        private bool mailingDisponivel;
        private string textTitle, buttonText, mailingText1, mailingText2, mailingText3;
        public ICommand emitirRelatorioMailingCommand;

        public MailingViewModel()
        {
            // Only MailingText2, the button text and the title are fixed here; MailingText1,
            // MailingText3 and MailingDisponivel are filled by LoadAsync and the download command.
            MailingText2 = TranslateString.TranslateText("Os dados contidos na lista estão de acordo com o Termo de participação do evento e a Política de privacidade da fenbeLia | BRIRENOR, caso tenha dúvidas, entre em contato com nossa equipe.");


            ButtonText = TranslateString.TranslateText("Download do relatório").ToUpper();
            // The title joins two translated entries on separate lines using the platform newline.
            TextTitle = TranslateString.TranslateText("participantesrelatorio2") + Environment.NewLine + TranslateString.TranslateText("participantesrelatorio3");
        }

        public bool MailingDisponivel
        {
            get { return mailingDisponivel; }
            set { SetProperty(ref mailingDisponivel, value); }
        }

        public string TextTitle
        {
            get { return textTitle; }
            set { SetProperty(ref textTitle, value); }
        }

        public string ButtonText
        {
            get { return buttonText; }
            set { SetProperty(ref buttonText, value); }
        }

        public string MailingText1
        {
            get { return mailingText1; }
            set { SetProperty(ref mailingText1, value); }
        }

        public string MailingText2
        {
            get { return mailingText2; }
            set { SetProperty(ref mailingText2, value); }
        }

        public string MailingText3
        {
            get { return mailingText3; }
            set { SetProperty(ref mailingText3, value); }
        }

        #region Commands
        public ICommand EmitirRelatorioMailingCommand
        {
            // Created on first access and cached in the field, so every binding gets the same
            // Command instance.
            get { return emitirRelatorioMailingCommand ?? (emitirRelatorioMailingCommand = new Command(async () => await ExecuteRelatorioMailingCommand())); }
        }
        #endregion

        private async Task ExecuteRelatorioMailingCommand()
        {
            // A second tap while a download is in progress does nothing, because LoadingValues
            // stays true until the end of this method.
            if (!LoadingValues)
            {
                LoadingValues = true;

                try
                {
                    var confirmaEventoAction = (await HubService.GetAgendaUserAsync(0)).LastOrDefault();
                    // Storage permission is checked first and then requested once; if the request
                    // result has no Storage key, the status from the check is kept.
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                    if (status != PermissionStatus.Granted)
                    {
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Storage });
                        if (results.ContainsKey(Permission.Storage))
                            status = results[Permission.Storage];
                    }

                    if (status != PermissionStatus.Granted)
                    {
                        // If permission is still not granted, the user is asked; the affirmative
                        // button requests again and opens app settings if that also fails, while
                        // declining leaves status unchanged for the denied branch below.
                        var resultado = await DisplayAlertApp("Aviso", "Este aplicativo precisa de permissão para acessar sua pasta de downloads, entre nas configurações do aplicativo e habilite permissão para uso da memoria.", "Permitir", "Voltar");
                        if (resultado)
                        {
                            status = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
                            if (status != PermissionStatus.Granted)
                            {
                                LoadingValues = false;
                                CrossPermissions.Current.OpenAppSettings();
                            }
                        }
                    }

                    if (status == PermissionStatus.Granted)
                    {
                        // Without a connection the method returns early, resetting LoadingValues,
                        // IsBusy and IsEnabled itself, because the final reset below is skipped.
                        if (!await ConnectionsService.VerifyConnect())
                        {
                            LoadingValues = false;
                            IsBusy = false;
                            IsEnabled = true;
                            await DisplayAlertApp("Aviso", "Você não possui conexão ativa com a internet, tente novamente mais tarde.", "OK");
                            return;
                        }

                        var results = await HubService.GetReportGuestsAsync();

                        // The file name is the event name plus a fixed suffix, so event "Expo"
                        // gives "Expo_ReportGuests.xlsx"; the returned path is used for display,
                        // sharing and the saved record.
                        string reportPath = serviceBackup.SaveExcelFileGuestsReport(results, EventoAtual.nomeevento + "_ReportGuests.xlsx", EventoAtual);
                        
                        // Keeps only the last '/'-separated segment of the path, the file name.
                        MailingText3 = "Abrir arquivo: " + reportPath.Split('/').LastOrDefault();

                        // The experimental feature flag for ShareFileRequest is switched on before
                        // the share call that uses it.
                        Xamarin.Essentials.ExperimentalFeatures.Enable(Xamarin.Essentials.ExperimentalFeatures.ShareFileRequest);
                        var compartilharExportarRelatorio = Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest { File = new Xamarin.Essentials.ShareFile(reportPath) });
                        await compartilharExportarRelatorio;
                        
                        if (compartilharExportarRelatorio.IsCompleted)
                        {
                            // The record is keyed by event code followed by guest code, the same
                            // key LoadAsync reads, so the next load sees DownloadedMailing true;
                            // event 12 and guest 345 give the key "12345".
                            var reportAction = new MailingCheckModel() { idEvent = EventoAtual.codigoevento, DownloadedMailing = true, DateDownload = DateTimeOffset.Now, path = reportPath };
                            serviceBackup.WriteLastBackup(reportAction, EventoAtual.codigoevento.ToString() + HubService.UserDetail.codigoconvidado.ToString());

                            MailingText1 = "É possivel realizar o download da planilha com dados dos participantes apenas uma vez por evento. Você realizou o download na data de " + reportAction.DateDownload.ToString("dd/MM/yyyy HH:mm p");
                            MailingDisponivel = false;
                        }

                        // The opt-in insert runs after the share step, whether or not the record
                        // branch ran.
                        await HubService.InsertReportGuestsOptInAsync();
                    }
                    else if (status != PermissionStatus.Unknown)
                    {
                        // Unknown is excluded, so no denial alert appears when the permission
                        // state could not be determined; other non-granted states show it.
                        await DisplayAlertApp("Aviso", "Permissão negada. Não é possível continuar.", "OK");
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the services, permission calls or file save is shown in
                    // an alert, and execution continues to reset LoadingValues.
                    await DisplayAlertApp("Erro", Environment.NewLine + ex.Message, "OK");
                }

                LoadingValues = false;

            }
        }

        public override async Task LoadAsync()
        {
            if (await ConnectionsService.VerifyConnect())
            {
                // Reads the download record under the same event-plus-guest key the download
                // command writes.
                var backupMailing = serviceBackup.ReadLastBackup<MailingCheckModel>(EventoAtual.codigoevento.ToString() + HubService.UserDetail.codigoconvidado.ToString());


                // A missing record, or one without a path, counts as not downloaded even if its
                // flag says otherwise; this also makes backupMailing non-null below.
                if (string.IsNullOrEmpty(backupMailing?.path))
                {
                    backupMailing = backupMailing ?? new MailingCheckModel();
                    backupMailing.DownloadedMailing = false;
                }

                if (backupMailing.DownloadedMailing)
                {
                    MailingText1 = TranslateString.TranslateText("É possivel realizar o download da planilha com dados dos participantes apenas uma vez por evento. Você realizou o download na data de " + backupMailing.DateDownload.ToString("dd/MM/yyyy HH:mm"));
                    MailingDisponivel = false;
                    // Shows the file name up to its first underscore, so
                    // "/x/Expo_ReportGuests.xlsx" gives "Expo".
                    MailingText3 = TranslateString.TranslateText("Abrir relatório:") + " " + backupMailing.path.Split('/').LastOrDefault().Split('_').FirstOrDefault();
                }
                else
                {
                    // With no previous download, availability depends on the last agenda entry
                    // from GetAgendaUserAsync(0).
                    var currentEvent = (await HubService.GetAgendaUserAsync(0))?.LastOrDefault();
                    var data = DateTimeOffset.Now;

                    if (currentEvent == null)
                    {
                        // Without an agenda entry, the event's start date decides: download is
                        // offered only if the event started before today, comparing dates only.
                        if (Convert.ToDateTime(EventoAtual.datainicio).Date < DateTime.Now.Date)
                        {
                            MailingText1 = TranslateString.TranslateText("Faça aqui o download da planilha com dados dos participantes presentes no evento, este relatório está disponivel por uma semana após o termino do evento.");
                            MailingDisponivel = true;
                        }
                        else
                        {
                            MailingDisponivel = false;
                            MailingText1 = TranslateString.TranslateText("Após o evento será possível fazer o download da planilha com dados dos participantes presentes nesse evento.");
                        }
                    }
                    else
                    {
                        // With an agenda entry, download is offered once its end time has passed;
                        // an end of 18:00 today gives false before 18:00 and true after.
                        if (currentEvent.DataTermino > data)
                        {
                            MailingDisponivel = false;
                            MailingText1 = TranslateString.TranslateText("Após o evento será possível fazer o download da planilha com dados dos participantes presentes nesse evento.");
                        }
                        else
                        {
                            MailingText1 = TranslateString.TranslateText("Faça aqui o download da planilha com dados dos participantes presentes no evento, este relatório está disponivel por uma semana após o termino do evento.");
                            MailingDisponivel = true;
                        }

                        // Overrides the result above: seven days after the end the download closes
                        // again, so an event ending on the 1st at 18:00 closes after 18:00 on the
                        // 8th.
                        var termino = currentEvent.DataTermino.AddDays(7) < DateTime.Now;
                        if (termino)
                        {
                            MailingText1 = TranslateString.TranslateText("O limite para importar o relatório do evento " + EventoAtual.nomeevento + " já expirou, o limite máximo para importar o relatório é de uma semana após o termino do evento.");
                            MailingDisponivel = false;

                            // Two specific codigousuario values keep the download available after
                            // the seven-day limit.
                            if (EventoAtual.codigousuario == 110997 || EventoAtual.codigousuario == 140817)
                            {
                                MailingDisponivel = true;
                            }

                        }
                    }
                }
            }
            else
            {
                // Offline, the button is disabled and the stored download record is not read.
                MailingText1 = TranslateString.TranslateText("Você não possui conexão com a rede, para baixar o relatório de participantes do evento " + EventoAtual.nomeevento + " ative sua conexão e tente novamente.");
                MailingDisponivel = false;
            }


        }  

    }
}
