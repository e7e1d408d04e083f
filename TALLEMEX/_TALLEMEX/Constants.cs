/*
 * Holds the notification hub settings and resolves server endpoints for the app. GetTokens reads
 * the last backed-up Login through BackupService and turns its token into a bearer header value.
 * Endpoint defaults come from FromEnvironment. BaseEndpoint and HubApifenbeLia look first in
 * Xamarin.Forms Application.Current.Properties under fixed keys and fall back to those defaults.
 * Setting one writes it into the properties and saves them, and a null value removes the key.
 */
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using Xamarin.Forms;
using System;
using System.Threading.Tasks;

namespace _TALLEMEX
{
    public class Constants
    {
        public const string ListenConnectionString = "Endpoint=sb://notificationfenbelia.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<SHARED_ACCESS_KEY>";
        public const string NotificationHubName = "NotificationfenbeLia";
        public const string NOTIFICATION_CHANNEL = "br.com.fenbeLiaNotify.app";
        public const string MSG_CHANNEL = "br.com.fenbeLiaMSG.app";

        /// <summary>
        /// Replaced on every GetTokens call, so the instance created here is only a placeholder
        /// until the first read.
        /// </summary>
        private Login User = new Login();

        public string GetTokens()
        {
            BackupService blService = new BackupService();

            User = blService.ReadLastBackup<Login>();
         
            if (User != null && !string.IsNullOrEmpty(User.Token))
            {
                // For example, a stored token "abc" yields "Bearer abc".
                return "Bearer " + User.Token.ToString();
            }
            else
            {
                // Returned when there is no backup or its token is empty, so callers must handle a
                // missing header value.
                return null;
            }
        }

        /// <summary>
        /// These instance fields are computed once per Constants instance, while the static
        /// properties below re-read the environment on every access.
        /// </summary>
        public readonly string UrlBaseDefault = FromEnvironment("/api/", "https://rest.tallemex.example/api/", "TALLEMEX_API");
        private readonly string HubApifenbeLiaBaseDefault = FromEnvironment("/", "https://fenbeliaapi.example/", "TALLEMEX_HUB", "TALLEMEX_API");
        public static string MessageSignalR => FromEnvironment("/chatHub", "https://fenbeliaapi.example/chatHub", "TALLEMEX_HUB", "TALLEMEX_API");
        /// <summary>
        /// With an empty path, the environment address is used as given, minus any trailing
        /// slashes.
        /// </summary>
        public static string SMS_ENDPOINT => FromEnvironment("", "http://api.directcallsoft.com", "TALLEMEX_SMS", "TALLEMEX_API");

        /// <summary>
        /// A server default: the first of the environment settings that is set (a server address such
        /// as http://127.0.0.1:5080) with the path appended, else the built-in address. Logout
        /// clears Application.Properties, so the override lives here rather than in the properties;
        /// it is read at each use, so a test may point the app at its own server.
        /// </summary>
        static string FromEnvironment(string path, string builtIn, params string[] settings)
        {
            foreach (var setting in settings)
            {
                var address = Environment.GetEnvironmentVariable(setting);
                if (!string.IsNullOrEmpty(address))
                    return address.TrimEnd('/') + path;
            }
            return builtIn;
        }

        #region Setting Constants

        /// <summary>
        /// Keys under which overriding endpoints are stored in Application.Current.Properties.
        /// </summary>
        const string IdUrlBase = "BaseEndpoint";
        const string IdHubApifenbeLiaBase = "HubApifenbeLia";

        public string BaseEndpoint
        {
            // A stored value takes precedence over the environment or built-in default until it is
            // removed.
            get => GetValueOrDefault(IdUrlBase, UrlBaseDefault);
            set => AddOrUpdateValue(IdUrlBase, value);
        }


        public string HubApifenbeLia
        {
            get => GetValueOrDefault(IdHubApifenbeLiaBase, HubApifenbeLiaBaseDefault);
            set => AddOrUpdateValue(IdHubApifenbeLiaBase, value);
        }


        /// <summary>
        /// Add or Update Preferences
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        public  Task AddOrUpdateValue(string key, string value)
        {
           return AddOrUpdateValueInternal(key, value);
        }


        /// <summary>
        /// Get Value from Preferences
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="defaultValue">default value</param>
        public string GetValueOrDefault(string key, string defaultValue)
        {            
            return GetValueOrDefaultInternal(key, defaultValue);
        }

        private async Task AddOrUpdateValueInternal<T>(string key, T value)
        {
            // Null removes the key instead of storing null, so later reads fall back to the
            // default again.
            if (value == null)
            {
                await Remove(key);
                return;
            }

            // The in-memory value is set before saving, so reads see it even if persisting fails;
            // a save failure is only logged.
            Xamarin.Forms.Application.Current.Properties[key] = value;

            try
            {
                await Xamarin.Forms.Application.Current.SavePropertiesAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Unable to save: " + key + " Message: " + ex.Message);
            }
        }
        private T GetValueOrDefaultInternal<T>(string key, T defaultValue = default)
        {
            object value = null;
           
            // Checking first keeps an absent key from reaching the indexer, which would throw.
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey(key))            
            {
                value = Xamarin.Forms.Application.Current.Properties[key];

            }

            if (value == null)
            {
                return defaultValue;
            }

            // AddOrUpdateValue only stores strings, which matches the string reads made through
            // GetValueOrDefault.
            return (T)value;
        }
        #endregion



        private async Task Remove(string key)
        {
            try
            {
                // For an absent key the indexer throws; the catch below logs it and nothing is
                // removed.
                var result = Xamarin.Forms.Application.Current.Properties[key];

                if (result != null)
                { 
                   Xamarin.Forms.Application.Current.Properties.Remove(key);
                    await Xamarin.Forms.Application.Current.SavePropertiesAsync();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Unable to remove: " + key + " Message: " + ex.Message);
            }
        }
    }
}
