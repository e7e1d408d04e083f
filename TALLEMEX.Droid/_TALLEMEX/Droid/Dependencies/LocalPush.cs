/*
 * Shows a chat notification for a message received from a contact, on the chat channel, with the
 * contact's user code as its id (what IPushCancel removes when the chat is opened).
 */
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using _TALLEMEX.Abstractions;
using _TALLEMEX.Droid.Dependencies;
using _TALLEMEX.Models;

[assembly: Xamarin.Forms.Dependency(typeof(LocalPush))]

namespace _TALLEMEX.Droid.Dependencies
{
    public class LocalPush : ILocalPush
    {
        /// <summary>
        /// The PendingIntent request code and the notification id are both the contact's
        /// CodigoUsuario. A newer message from the same contact therefore replaces the shown
        /// notification, while messages from different contacts stack separately.
        /// </summary>
        public void SendLocalNotificationFromMessage(Contato contato)
        {
            var context = Application.Context;
            var intent = new Intent(context, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            // MainActivity.OnCreate treats the launch as a notification tap only because idmodel
            // is present; abrirpagina then names the page to open.
            intent.PutExtra("abrirpagina", "ChatMessage");
            intent.PutExtra("idmodel", contato.CodigoUsuario.ToString());
            // UpdateCurrent replaces the extras of an earlier pending intent that has the same
            // request code with these ones.
            var pendingIntent = PendingIntent.GetActivity(context, contato.CodigoUsuario, intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

            var manager = NotificationManager.FromContext(context);
            manager.CreateNotificationChannel(new NotificationChannel(Constants.MSG_CHANNEL, "4", NotificationImportance.High));
            var notification = new NotificationCompat.Builder(context)
                .SetSmallIcon(Resource.Drawable.ic_noticon)
                .SetContentTitle(contato.NomePessoa)
                .SetContentText(contato.LastMessage.Texto)
                .SetContentIntent(pendingIntent)
                .SetChannelId(Constants.MSG_CHANNEL)
                .SetAutoCancel(true)
                .Build();
            // CancelPush removes it by passing the same CodigoUsuario; a code of 0 falls into
            // CancelPush's cancel-all branch instead.
            manager.Notify(contato.CodigoUsuario, notification);
        }
    }
}
