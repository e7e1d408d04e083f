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

        private Login User = new Login();

        public string GetTokens()
        {
            BackupService blService = new BackupService();

            User = blService.ReadLastBackup<Login>();
         
            if (User != null && !string.IsNullOrEmpty(User.Token))
            {
                return "Bearer " + User.Token.ToString();
            }
            else
            {
                return null;
            }
        }

        public readonly string UrlBaseDefault = Environment.GetEnvironmentVariable("TALLEMEX_API") ?? "https://rest.tallemex.example/api/";
        private readonly string HubApifenbeLiaBaseDefault = Environment.GetEnvironmentVariable("TALLEMEX_HUB") ?? "https://fenbeliaapi.example/";
        public static string MessageSignalR = (Environment.GetEnvironmentVariable("TALLEMEX_HUB") ?? "https://fenbeliaapi.example/") + "chatHub";
        public static readonly string SMS_ENDPOINT = Environment.GetEnvironmentVariable("TALLEMEX_SMS") ?? "http://api.directcallsoft.com";

        #region Setting Constants

        const string IdUrlBase = "BaseEndpoint";
        const string IdHubApifenbeLiaBase = "HubApifenbeLia";

        public string BaseEndpoint
        {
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
            if (value == null)
            {
                await Remove(key);
            }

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
           
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey(key))            
            {
                value = Xamarin.Forms.Application.Current.Properties[key];

            }

            if (value == null)
            {
                return defaultValue;
            }

            return (T)value;
        }
        #endregion



        private async Task Remove(string key)
        {
            try
            {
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
