/*
 * Settings page code-behind for four tappable frames: logout, the fraterno screen, personal card
 * customization and notification customization. Each handler plays a short press animation on its
 * frame, disables the frame, then either navigates through the view model's PushAsync or, for
 * logout, runs the logout sequence. Logout checks connectivity, asks for confirmation, removes the
 * stored push token for the saved user, disconnects the message service, closes open popups and
 * broadcasts "userLogout" through MessagingCenter. OnAppearing re-enables all four frames, so a
 * frame disabled before navigating is tappable again once the page is shown again.
 */
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using _TALLEMEX.UI.Controls;
using _TALLEMEX.UI.Util;
using _TALLEMEX.ViewModels;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ConfiguracoesPage : BasePage
{
    private ConfiguracoesViewModel ViewModel => BindingContext as ConfiguracoesViewModel;
    public BackupService serviceBackup = new BackupService();

    /// <summary>
    /// Guards the logout handler against re-entry while an earlier tap is still awaiting. Every
    /// path through the guarded block sets it back to true at the end.
    /// </summary>
    bool isEnableButton = true;

    public ConfiguracoesPage()
    {
        InitializeComponent();
        BindingContext = ViewModel;
    }
    async void ImageButtonSairView_Clicked(object sender, EventArgs e)
    {
        if (isEnableButton)
        {
            isEnableButton = false;
            // Without a connection nothing else runs: a warning is shown and the flag and frame
            // are reset below.
            if (await ViewModel.ConnectionsService.VerifyConnect())
            {
                this.frameSair.IsEnabled = false;
                ViewModel.LoadingValues = true;
                try
                {
                    // Press feedback: shrink to 90% over 50 ms, hold 100 ms, then return to full
                    // size over 50 ms. The other handlers use the same pattern.
                    await this.frameSair.ScaleTo(0.9, 50, Easing.Linear);
                    await Task.Delay(100);
                    await this.frameSair.ScaleTo(1, 50, Easing.Linear);

                    if (await ViewModel.DisplayAlertApp("LOGOUT", "Tem certeza que deseja sair?", "OK", "CANCEL"))
                    {
                        // Server-side cleanup runs only when a saved login with a nonzero
                        // codigousuario exists. Without one, the popups are still closed and
                        // userLogout is still sent.
                        var login = serviceBackup.ReadLastBackup<Login>();

                        if (login != null)
                        {
                            if (login.codigousuario != 0)
                            {
                                var result = serviceBackup.ReadLastBackup<PushModel>();

                                if (result != null)
                                {
                                    var _hub = new HubApiService();
                                    // A failure here or in Disconnect reaches the outer catch. The
                                    // user then sees the connection warning and userLogout is
                                    // never sent.
                                    await _hub.RemoveUserNotificationBaseAsync(result.TokenPush, login.codigousuario.ToString());
                                }

                                var msgService = MessageService.GetInstance(login, null);

                                if (msgService != null)
                                {
                                    await msgService.Disconnect();
                                    msgService.ClearInstance();
                                }

                            }
                        }

                        // Errors in this block are only written to the console, not shown to the
                        // user. If closing the popups throws, the userLogout message is skipped.
                        try
                        {
                            if (PopupNavigation.Instance != null && PopupNavigation.Instance?.PopupStack != null && PopupNavigation.Instance.PopupStack.Count() > 0)
                            {
                                await PopupNavigation.Instance?.PopAllAsync(true);
                            }

                            MessagingCenter.Send(this, "userLogout");

                        }
                        catch (Exception ex)
                        {
                            System.Console.WriteLine("ËRRO POPPOPUP OK =>" + ex.Message);
                        }
                    }
                    else
                    {
                        // The user cancelled, so the button and frame are re-enabled at once.
                        isEnableButton = true;
                        this.frameSair.IsEnabled = true;
                    }
                    ViewModel.LoadingValues = false;
                }
                catch
                {
                    ViewModel.LoadingValues = false;
                    await ViewModel.DisplayAlertApp("Aviso", "Não foi possivel realizar logout, verifique sua conexão e tente novamente.", "OK");
                }
            }
            else
            {
                await ViewModel.DisplayAlertApp("Aviso", "Você não possui conexão ativa com a internet, tente novamente mais tarde.", "OK");
            }

            isEnableButton = true;
            this.frameSair.IsEnabled = true;
        }
    }
    async void ImageButtonFraternoViewClicked(object sender, EventArgs e)
    {
        await this.framefraterno.ScaleTo(0.9, 50, Easing.Linear);
        await Task.Delay(100);
        await this.framefraterno.ScaleTo(1, 50, Easing.Linear);
        // The frame is disabled after the animation and stays disabled until OnAppearing runs
        // again. This blocks repeat taps while navigation is under way.
        this.framefraterno.IsEnabled = false;

        await ViewModel.PushAsync<FraternoViewModel>();
    }
    async void TapGestureRecognizerPersonalCard_Tapped(object sender, EventArgs e)
    {
        await this.framecustomize.ScaleTo(0.9, 50, Easing.Linear);
        await Task.Delay(100);
        await this.framecustomize.ScaleTo(1, 50, Easing.Linear);

        this.framecustomize.IsEnabled = false;

        // The current UserDetails are passed as the navigation parameter to the card configuration
        // view model.
        await ViewModel.PushAsync<ConfigVisitCardViewModel>(ViewModel.UserDetails);
    }
    /// <summary>
    /// Re-enables every frame that a handler disabled before navigating away, including the logout
    /// frame.
    /// </summary>
    protected override void OnAppearing()
    {
        this.framecustomize.IsEnabled = true;
        this.framefraterno.IsEnabled = true;
        this.frameNotificacao.IsEnabled = true;
        this.frameSair.IsEnabled = true;
        base.OnAppearing();
    }
    async void TapGestureRecognizer_CustomizedNotification(object sender, EventArgs e)
    {
        await this.frameNotificacao.ScaleTo(0.9, 50, Easing.Linear);
        await Task.Delay(100);
        await this.frameNotificacao.ScaleTo(1, 50, Easing.Linear);

        this.frameNotificacao.IsEnabled = false;
        await ViewModel.PushAsync<CustomizedNotificationViewModel>();
    }
}
