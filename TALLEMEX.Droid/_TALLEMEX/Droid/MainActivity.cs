/*
 * The app's start on Android: the launcher activity. It sets up Forms and the plugins, hands the
 * screen size to App, turns the extras of a tapped push notification into the launch
 * NotificationsModel and loads the App. The back button goes to the popup stack first.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Plugin.CurrentActivity;
using _TALLEMEX.Models;
using System;

namespace _TALLEMEX.Droid
{
    /// <summary>
    /// The listed configuration changes are handled in place, so rotating or resizing does not
    /// recreate the activity. OnCreate, with its LoadApplication, runs again only on a real
    /// restart.
    /// </summary>
    [Activity(Label = "TALLEMEX", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Must be set before base.OnCreate so the Forms activity inflates this toolbar layout;
            // ToolbarItemBadgeService later finds the toolbar by Resource.Id.toolbar.
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);

            // Forms and the plugins are initialised before LoadApplication. CrossCurrentActivity
            // must hold this activity before Close or ToolbarItemBadgeService ask it for one.
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Rg.Plugins.Popup.Popup.Init(this);
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();

            var metrics = Resources.DisplayMetrics;
            // Pixels divided by density give device-independent units, and the cast truncates
            // them: 1080 px at density 2.625 gives 411.43, stored as 411.
            App.ScreenWidth = (int)(metrics.WidthPixels / metrics.Density);
            App.ScreenHeight = (int)(metrics.HeightPixels / metrics.Density);
            App.ScreenDensity = metrics.Density;

            // A tap on a push notification starts this activity with the message's keys as extras
            // (MyFireMessagingService.SendNotification).
            var extras = Intent?.Extras;
            // Only idmodel decides the case; any other extra that is missing lands as null. A
            // non-numeric idmodel makes Convert.ToInt32 throw FormatException during startup.
            var isNotification = extras?.GetString("idmodel") != null;
            NotificationsModel notifyModel = null;
            if (isNotification)
            {
                notifyModel = new NotificationsModel()
                {
                    IdMsg = Convert.ToInt32(extras.GetString("idmodel")),
                    Evento = extras.GetString("evento"),
                    AbrirPagina = extras.GetString("abrirpagina"),
                    dataatt = DateTime.Now.ToString(),
                    Titulo = extras.GetString("titulont"),
                    SubMensagem = extras.GetString("submessagent"),
                    Mensagem = extras.GetString("message"),
                    TipoDeNotificacao = extras.GetString("typeofnotificationnt"),
                    VerificaAbertura = true,
                    usersremove = extras.GetString("usersremove"),
                    userssend = extras.GetString("userssends"),
                    urlImg = extras.GetString("urlImg"),
                    urlLink = extras.GetString("urlLink"),
                    CodigoEvento = extras.GetString("eventcode"),
                };
            }
            // Set before the App is constructed, so the static flag already matches the
            // isNotification argument when LoadApplication runs.
            App.isNotifyAndroid = isNotification;

            LoadApplication(new App(isNotification, notifyModel));
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Xamarin.Essentials needs the result forwarded to finish its pending permission
            // requests.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnBackPressed()
        {
            // base.OnBackPressed is passed as the fallback the popup library calls when no popup
            // takes the back press.
            Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);
        }
    }
}
