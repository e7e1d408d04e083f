/*
 * Turns Firebase data messages into Android notifications and pushes them into the running
 * Xamarin.Forms UI. OnMessageReceived passes the message's data map to SendNotification. That
 * method copies every key into the extras of an intent for MainActivity, reads the known keys back
 * and splits on the abrirpagina value. "ChatMessage" messages get the message channel and may be
 * held back while a message page is on screen. All other messages use the general channel and are
 * merged into the notification list kept by BackupService. In both branches, if the named process
 * is running, the open page's badge is updated and MainViewModel is given the new item on the UI
 * thread.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Firebase.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using _TALLEMEX.ViewModels;
using _TALLEMEX.View;
using System.Text.RegularExpressions;
using _TALLEMEX.Service;
using _TALLEMEX.Models;
using System.Collections.ObjectModel;
using static _TALLEMEX.ViewModels.BaseViewModel;
using Java.Util;
using Android.Views;
using Android.Media;
using _TALLEMEX.Abstractions;

namespace _TALLEMEX.Droid
{
    /// <summary>
    /// Registered as an Android service with a filter for the Firebase messaging event, so Firebase
    /// delivers incoming messages and new tokens to this class.
    /// </summary>
    [Android.App.Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFireMessagingService : FirebaseMessagingService
    {
        #region Construtores

        public MyFireMessagingService()
        {
            // Created once per service instance and cleared at the start of each SendNotification
            // call, so it only holds the list being rebuilt for the current message.
            NotificationList = new ObservableCollection<NotificationsModel>();
        }

        #endregion

        #region Variáveis 

        // Only message.Data is handed on; every field the notification shows comes from that
        // key/value map.
        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);
            SendNotification(message.Data);

        }

        // Working copy of stored notifications, filled from the backup, extended with the new
        // message and written back in the non-chat branch.
        ObservableCollection<NotificationsModel> NotificationList { get; }

        // Firebase hands the device's token here; MainViewModel.ExecutePushRegistrationAppUser registers it.
        public override void OnNewToken(string token)
        {
            // The token is saved through BackupService as a PushModel so other code can read it
            // later.
            base.OnNewToken(token);
            new BackupService().WriteLastBackup(new PushModel { TokenPush = token });
        }

        // Fills a RunningAppProcessInfo for this process with GetMyMemoryState and returns true
        // only when its importance is Foreground. SendNotification stores the result in
        // isScreenOn, which gates the hand-off to MainViewModel and, for chat messages, whether
        // the system notification is suppressed.
        bool isApplicationInTheBackground()
        {
            bool isInBackground;
            var myProcess = new ActivityManager.RunningAppProcessInfo();
            ActivityManager.GetMyMemoryState(myProcess);
            isInBackground = myProcess.Importance == Importance.Foreground;
            return isInBackground;
        }

        public void SendNotification(IDictionary<string, string> data)
        {
            var intent = new Intent(this, typeof(MainActivity));
            // ClearTop makes a tap reuse an existing MainActivity on the back stack instead of
            // stacking a new one on top of it.
            intent.AddFlags(ActivityFlags.ClearTop);
            NotificationList.Clear();
            #region Informações

            // Copying every data entry into the extras means MainActivity receives the full
            // payload when the user taps the notification, and the values below are read back from
            // the same bundle.
            intent.PutExtra("SomeSpecialKey", "some special value");

            //Pendent Intent Funciona com o Objeto intent para navegar nas paginas.
            foreach (var key in data.Keys)
            {
                intent.PutExtra(key, data[key]);
            }

            // Any key the sender leaves out comes back as null from GetString.
            var TituloMensagem = intent.Extras.GetString("titulont");
            var SubMensagem = intent.Extras.GetString("submessagent");
            var TipoDeNotificacao = intent.Extras.GetString("typeofnotificationnt");
            var Mensagem = intent.Extras.GetString("message");
            var AbrirPaginaAtual = intent.Extras.GetString("abrirpagina");
            var EventoAtual = intent.Extras.GetString("evento");
            var IdMessage = intent.Extras.GetString("idmodel");
            var msgremove = intent.Extras.GetString("usersremove");
            var l = intent.Extras.GetString("userssends");
            var urlimg = intent.Extras.GetString("urlImg");
            var urllink = intent.Extras.GetString("urlLink");
            var eventcode = intent.Extras.GetString("eventcode");
            // The request code is the message id converted to int. Convert.ToInt32 turns a null id
            // into 0 and throws FormatException on non-numeric text. Messages with different ids
            // get separate pending intents. UpdateCurrent replaces the extras of an earlier one
            // with the same id, and OneShot lets it fire once.
            var pendingIntent = PendingIntent.GetActivity(this.ApplicationContext, Convert.ToInt32(IdMessage), intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);
            intent.PutExtra("idmodel", IdMessage);
            #endregion
            var notificationBuilder = new NotificationCompat.Builder(this);
            bool isScreenOn = isApplicationInTheBackground();

            // Chat messages take this branch; every other abrirpagina value, including null, takes
            // the else branch.
            if (AbrirPaginaAtual == "ChatMessage")
            {
                notificationBuilder.SetBadgeIconType(NotificationCompat.BadgeIconSmall)
                                   .SetSmallIcon(_TALLEMEX.Droid.Resource.Drawable.ic_noticon)
                                   .SetColor((int)global::Android.Graphics.Color.DarkSeaGreen)
                                   .SetContentIntent(pendingIntent)
                                   .SetChannelId(Constants.MSG_CHANNEL)
                                   .SetPriority(NotificationCompat.PriorityHigh)
                                   .SetDefaults((int)(NotificationDefaults.Sound | NotificationDefaults.Vibrate))
                                   .SetAutoCancel(false);

                var notificationManager = NotificationManager.FromContext(this);

                // From API 26 the notification must belong to a channel. Re-creating a channel
                // with an id that already exists does not add a second one, so calling this for
                // each message is allowed. On older versions the title and text are set directly
                // instead of through BigTextStyle.
                if ((int)Build.VERSION.SdkInt >= 26)
                {
                    var bigTextStyleMsg = new NotificationCompat.BigTextStyle();
                    bigTextStyleMsg.BigText(Mensagem);
                    notificationBuilder.SetContentText(Mensagem);
                    bigTextStyleMsg.SetSummaryText(TituloMensagem);
                    notificationBuilder.SetStyle(bigTextStyleMsg);
                    NotificationImportance importance = NotificationImportance.High;
                    // High importance, vibration and public lock-screen visibility are set on the
                    // channel because, from API 26, these replace the builder's priority and
                    // defaults.
                    var notificationChannel = new NotificationChannel(Constants.MSG_CHANNEL, "4", importance);
                    notificationChannel.EnableVibration(true);
                    notificationChannel.LockscreenVisibility = NotificationVisibility.Public;
                    notificationManager.CreateNotificationChannel(notificationChannel);
                }
                else
                {
                    notificationBuilder.SetContentTitle(TituloMensagem);
                    notificationBuilder.SetContentText(Mensagem);
                }
                try
                {
                    //ProcessInfo
                    ActivityManager _manager = (ActivityManager)GetSystemService(Context.ActivityService);

                    // The process list is taken as a snapshot here, before the UI-thread work is
                    // queued.
                    var processInfo = _manager.RunningAppProcesses.ToList();

                    // The lambda runs later on the Xamarin.Forms main thread, so an exception
                    // thrown inside it is not caught by the catch below. The catch only covers
                    // reading the process list and queueing the work.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var isEx = false;
                        //O Te Amos Aqui é o Processamento de informações de memoria e procura pelo App em memoria
                        for (int i = 0; i < processInfo.Count; i++)
                        {
                            // The UI is only touched when a process with this exact name is
                            // running.
                            if (processInfo[i].ProcessName.Equals("x4LANROTRO.x4LANROTRO"))
                            {
                                var MainPageCurrent = App.Current.MainPage;
                                // Walks the navigation stack: the first page must be a
                                // MasterDetailPage, and its Detail stack's last page is the one on
                                // screen.
                                if (MainPageCurrent != null && MainPageCurrent.Navigation != null && MainPageCurrent.Navigation.NavigationStack.Count > 0)
                                {
                                    var masterpageMain = MainPageCurrent.Navigation.NavigationStack.First() as MasterDetailPage;
                                    if (masterpageMain != null)
                                    {
                                        if (masterpageMain.Detail.Navigation.NavigationStack.Count > 0)
                                        {
                                            var pageBase = (masterpageMain.Detail.Navigation.NavigationStack.Last() as BasePage);
                                            if (pageBase != null)
                                            {
                                                var itensaberto = pageBase.ToolbarItems.FirstOrDefault();
                                                if (itensaberto != null)
                                                {
                                                    // Refreshes the badge on the page's first toolbar
                                                    // item, if it has one.
                                                    pageBase.UpdateIconBadgeNotificacao(itensaberto);
                                                }
                                                // A visible page whose type name contains "MENSAGEM"
                                                // (case-insensitive) marks the user as already
                                                // viewing messages.
                                                if (pageBase.GetType().Name.ToUpper().Contains("MENSAGEM"))
                                                    isEx = true;
                                            }
                                        }

                                        var mainViewModel = (masterpageMain.BindingContext as MainViewModel);
                                        // The item is only handed to MainViewModel when
                                        // isApplicationInTheBackground returned true, that is,
                                        // when the process is in the foreground.
                                        if (mainViewModel != null && isScreenOn)
                                        {
                                            var notifyReceive = new NotificationsModel()
                                            {
                                                IdMsg = Convert.ToInt32(IdMessage),
                                                Evento = EventoAtual,
                                                AbrirPagina = AbrirPaginaAtual,
                                                dataatt = DateTime.Now.ToString(),
                                                Titulo = TituloMensagem,
                                                SubMensagem = SubMensagem,
                                                Mensagem = Mensagem,
                                                TipoDeNotificacao = TipoDeNotificacao,
                                                VerificaAbertura = true,
                                                usersremove = msgremove,
                                                urlImg = urlimg,
                                                urlLink = urllink,
                                                CodigoEvento = eventcode,
                                            };
                                            mainViewModel.NotifyNew = notifyReceive;
                                            mainViewModel.IsNotification = true;
                                        }
                                    }
                                }
                            }
                        }
                        // The system notification is skipped only when a message page is open and
                        // the process is in the foreground. If the named process is not found,
                        // isEx stays false and the notification is shown.
                        if (!isEx || !isScreenOn)
                        {
                            notificationManager.Notify(Convert.ToInt32(IdMessage), notificationBuilder.Build());
                        }
                    });
                }
                catch
                {
                    // If reading the process list or queueing the work fails, the notification is
                    // posted directly.
                    notificationManager.Notify(Convert.ToInt32(IdMessage), notificationBuilder.Build());
                }
            }
            else
            {
                var titulo = string.Empty;
                
                // A title made only of digits is replaced with the fixed text "Solicitação de
                // contato"; any other title is shown unchanged.
                if (Regex.IsMatch(TituloMensagem, "^\\d+$"))
                {
                    titulo = "Solicitação de contato";
                }
                else
                {
                    titulo = TituloMensagem;
                }

                // Unlike chat messages, the content title and text are set here for every API
                // level, and the text comes from SubMensagem rather than Mensagem.
                notificationBuilder.SetBadgeIconType(NotificationCompat.BadgeIconSmall)
                                   .SetSmallIcon(_TALLEMEX.Droid.Resource.Drawable.ic_noticon)
                                   .SetColor((int)global::Android.Graphics.Color.DarkSeaGreen)
                                   .SetContentTitle(titulo)
                                   .SetContentText(SubMensagem)
                                   .SetContentIntent(pendingIntent)
                                   .SetChannelId(Constants.NOTIFICATION_CHANNEL)
                                   .SetPriority(NotificationCompat.PriorityHigh)
                                   .SetDefaults((int)(NotificationDefaults.Sound | NotificationDefaults.Vibrate))
                                   .SetAutoCancel(false);

                NotificationManager notificationManager = NotificationManager.FromContext(this);


                if ((int)Build.VERSION.SdkInt >= 26)
                {
                    var bigTextStyle = new NotificationCompat.BigTextStyle();

                    bigTextStyle.BigText(SubMensagem);
                    // On API 26+, the expanded view shows SubMensagem with the event value as its
                    // summary line.
                    bigTextStyle.SetSummaryText(EventoAtual);

                    notificationBuilder.SetLargeIcon(BitmapFactory.DecodeResource(Resources, _TALLEMEX.Droid.Resource.Drawable.ic_noticon));
                    notificationBuilder.SetStyle(bigTextStyle);

                    NotificationImportance importance = NotificationImportance.High;

                    var notificationChannel = new NotificationChannel(Constants.NOTIFICATION_CHANNEL, "4", importance);
                    notificationChannel.EnableVibration(true);
                    notificationChannel.LockscreenVisibility = NotificationVisibility.Public;
                    notificationManager.CreateNotificationChannel(notificationChannel);
                }

                if (Regex.IsMatch(titulo, "^\\d+$"))
                {
                    notificationManager.Notify(Convert.ToInt32(titulo), notificationBuilder.Build());
                }
                else
                {
                    // Posting with the message id means a later message with the same id replaces
                    // this notification instead of adding another.
                    notificationManager.Notify(Convert.ToInt32(IdMessage), notificationBuilder.Build());
                }

                #region Backup

                BackupService backupService = new BackupService();

                // Loads the stored notification list; each entry is rebuilt field by field below.
                var list = backupService.ReadLastBackup<NotificationsModel>(true);

                ObservableCollection<NotificationsModel> notificationslist = new ObservableCollection<NotificationsModel>();

                foreach (var notify in list)
                {
                    // The copy carries every field except dataatt, so dataatt is null on these
                    // entries.
                    notificationslist.Add(new NotificationsModel()
                    {
                        Titulo = notify.Titulo,
                        SubMensagem = notify.SubMensagem,
                        Mensagem = notify.Mensagem,
                        TipoDeNotificacao = notify.TipoDeNotificacao,
                        IdMsg = notify.IdMsg,
                        Evento = notify.Evento,
                        AbrirPagina = notify.AbrirPagina,
                        VerificaAbertura = notify.VerificaAbertura,
                        usersremove = notify.usersremove,
                        urlImg = notify.urlImg,
                        urlLink = notify.urlLink,
                        userssend = notify.userssend,
                        CodigoEvento = notify.CodigoEvento
                    });
                }

                if (notificationslist != null)
                {
                    foreach (var item in notificationslist)
                    {
                        // Since dataatt was not copied, Convert.ToDateTime receives null and
                        // returns DateTime.MinValue. timeReceive is therefore a large positive
                        // number, and the id check below decides alone whether the entry is
                        // dropped.
                        var timeReceive = (DateTimeOffset.Now - Convert.ToDateTime(item.dataatt)).TotalMilliseconds;
                        // Entries titled "Nenhuma notificação" (compared case-insensitively) are
                        // left out of the rebuilt list.
                        if (item.Titulo.ToUpper() != "Nenhuma notificação".ToUpper())
                        {
                            NotificationList.Add(item);
                        }
                        // A stored entry with the incoming message's id is removed after being
                        // added. For example, if id 42 is stored and message 42 arrives again, the
                        // old copy goes and the new one is added below, so each id appears once.
                        if (item.IdMsg == Convert.ToInt32(IdMessage) && timeReceive > 0)
                        {
                            NotificationList.Remove(item);
                        }
                    }
                }

                // Unlike the chat branch, this item also records the userssends value as
                // userssend.
                var notifyReceive = new NotificationsModel()
                {
                    IdMsg = Convert.ToInt32(IdMessage),
                    Evento = EventoAtual,
                    AbrirPagina = AbrirPaginaAtual,
                    dataatt = DateTime.Now.ToString(),
                    Titulo = TituloMensagem,
                    SubMensagem = SubMensagem,
                    Mensagem = Mensagem,
                    TipoDeNotificacao = TipoDeNotificacao,
                    VerificaAbertura = true,
                    usersremove = msgremove,
                    userssend = l,
                    urlImg = urlimg,
                    urlLink = urllink,
                    CodigoEvento = eventcode
                };

                NotificationList.Add(notifyReceive);

                if (NotificationList.ToList().Count() > 0)
                {
                    // Saves the merged list sorted by IdMsg, highest first, replacing the previous
                    // backup.
                    backupService.WriteLastBackup<NotificationsModel>(NotificationList.ToList().OrderByDescending(x => x.IdMsg).ToList());
                }

                ActivityManager _manager = (ActivityManager)GetSystemService(Context.ActivityService);

                var isEx = false;

                var processInfo = _manager.RunningAppProcesses.ToList();

                //O Te Amos Aqui é o Processamento de informações de memoria e procura pelo App em memoria
                for (int i = 0; i < processInfo.Count; i++)
                {
                    // isEx becomes true as soon as the named process is found. The UI work is then
                    // queued on the main thread, once for each matching entry.
                    if (processInfo[i].ProcessName.Equals("x4LANROTRO.x4LANROTRO"))
                    {
                        isEx = true;

                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            var MainPageCurrent = Xamarin.Forms.Application.Current.MainPage;
                            if (MainPageCurrent != null && MainPageCurrent.Navigation != null && MainPageCurrent.Navigation.NavigationStack.Count > 0)
                            {
                                var page = MainPageCurrent.Navigation.NavigationStack.First();
                                var masterpageMain = page as MasterDetailPage;
                                if (masterpageMain != null)
                                {
                                    // When the sub-message contains "ACEITOU SEU CONVITE"
                                    // (case-insensitive), the contact list is reloaded through the
                                    // MessageService instance before the page is refreshed.
                                    if (SubMensagem.ToUpper().Contains("ACEITOU SEU CONVITE"))
                                    {
                                        var _messageService = MessageService.GetInstance(default, null);
                                        await _messageService.LoadContatosAsync();
                                    }
                                    if (masterpageMain.Detail.Navigation.NavigationStack.Count > 0)
                                    {
                                        var pageBase = (masterpageMain.Detail.Navigation.NavigationStack.Last() as BasePage);
                                        if (pageBase != null)
                                        {
                                            var itensaberto = pageBase.ToolbarItems.FirstOrDefault();
                                            if (itensaberto != null)
                                            {
                                                pageBase.UpdateIconBadgeNotificacao(itensaberto);
                                            }

                                            // If the page on screen is bound to
                                            // NotificacaoViewModel, its push refresh command is
                                            // run so the list picks up the newly saved item.
                                            var viewModelAtual = pageBase.BindingContext as NotificacaoViewModel;
                                            if (viewModelAtual != null)
                                            {
                                                viewModelAtual.RefreshCommandPush.Execute(this);
                                            }

                                            var mainViewModel = (masterpageMain.BindingContext as MainViewModel);
                                            // As in the chat branch, MainViewModel only gets the
                                            // new item when isScreenOn is true. Here that also
                                            // requires a BasePage to be on top of the Detail
                                            // stack.
                                            if (mainViewModel != null && isScreenOn)
                                            {
                                                mainViewModel.NotifyNew = notifyReceive;
                                                mainViewModel.IsNotification = true;
                                            }
                                        }
                                    }
                                }
                            }
                        });
                    }
                }
                // When the named process is not among the running processes, PeriodicServices is
                // started instead of updating the UI.
                if (!isEx)
                {
                    var intentService = new Intent(this, typeof(_TALLEMEX.Droid.Service.PeriodicServices));
                    this.StartService(intentService);
                }
                #endregion
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds an array of Key/Value string pairs, the shape of a JSON list of key/value objects
    /// under Property1.
    /// </summary>
    public class CustomerJson
    {
        public CustomerJson.Class1[] Property1 { get; set; }


        public class Class1
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }

    }

}
