/*
 * Translates UI text through a resource manager for the culture the user picked, both as a XAML
 * markup extension and from code. The constructor starts with the device culture and switches to
 * the selected entry of the backed-up language list. traducao and TranslateText treat text with no
 * lowercase letters as an all-caps label, while ProvideValue returns Text unchanged for
 * Portuguese.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Multilingual;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Resources;
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using _TALLEMEX.UI.Controls;

namespace _TALLEMEX.Helpers
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {


        private const string ResourceId = "TALLEMEX.Languages.AppResources";
        public CultureInfo ci { get; set; }
        BackupService serviceBackup = new BackupService();
        public TranslateExtension()
        {
            ci = CrossMultilingual.Current.DeviceCultureInfo;
            var response = serviceBackup.ReadLastBackup<LanguageSelecionApp>(true, string.Empty);
            if (response == null)
            {
                // Without a saved list, Portuguese is the selected default, so ci ends as pt.
                response = new List<LanguageSelecionApp>(){
                new LanguageSelecionApp(){ IsSelected=true, Flag="brazil.png", Country = "Português (Brasil)", LanguageSelected = "pt"},
                new LanguageSelecionApp(){ Flag="spanish.png", Country = "Espanhol (Spain)", LanguageSelected = "es"},
                new LanguageSelecionApp(){ Flag="usaflag.png", Country = "English (USA)", LanguageSelected = "en"}};
            }
            if (response != null)
            {
                // Each selected entry reassigns ci, so the last selected one wins; with none
                // selected, the device culture stays.
                foreach (var item in response)
                {
                    if (item.IsSelected)
                    {
                        ci = CrossMultilingual.Current.GetCultureInfo(item.LanguageSelected);
                    }
                }

            }

        }



        /// <summary>
        /// Created on first use and shared by all instances.
        /// </summary>
        static readonly Lazy<ResourceManager> resmgr = new Lazy<ResourceManager>(() => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        public string Text { get; set; }
        string auxText { get; set; }

        public string traducao
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(this.Text))
                        return this.Text;



                    auxText = Text;
                    string key = Text;
                    var lowercases = Text.Where(char.IsLower).Count();
                    string aux = string.Empty;
                    // Example: "AGENDA" has no lowercase letters, so the key is built from
                    // "agenda" via FirstCharToUpper and the value found is uppercased.
                    if (lowercases <= 0)
                    {
                        // The normalized key is kept in a local, so Text still holds the input.
                        key = Text.ToLower().FirstCharToUpper();
                        aux = resmgr.Value.GetString(key, ci).ToUpper();
                    }
                    else
                    {
                        aux = resmgr.Value.GetString(Text, ci);
                    }

                    // A value equal to the key, ignoring case, counts as untranslated and the
                    // input is returned; a missing key gives null, whose ToUpper throws and is
                    // caught, which also returns auxText.
                    if (aux.ToUpper() == key.ToUpper())
                    {
                        aux = auxText;
                    }

                    return aux;
                }
                catch (Exception)
                {

                    return auxText;
                }
            }
        }

        public string TranslateText(string text)
        {
            try
            {
                if (string.IsNullOrEmpty(text))
                    return text;



                // Shares the auxText field with traducao but normalizes the parameter, leaving
                // Text alone.
                auxText = text;
                var lowercases = text.Where(char.IsLower).Count();
                string aux = string.Empty;
                if (lowercases <= 0)
                {
                    text = text.ToLower().FirstCharToUpper();
                    aux = resmgr.Value.GetString(text, ci).ToUpper();
                }
                else
                {
                    aux = resmgr.Value.GetString(text, ci);
                }

                if (aux.ToUpper() == text.ToUpper())
                {
                    aux = auxText;
                }

                // An empty value falls back to text, which for all-caps input is the normalized
                // key.
                if (!string.IsNullOrEmpty(aux))
                    return aux;
                else
                    return text;

            }
            catch (Exception)
            {

                return auxText;
            }
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {

            try
            {
                if (string.IsNullOrEmpty(Text))
                    return Text;
                // Other cultures use Text as the key without case handling; a null lookup keeps
                // Text.
                if (ci.TwoLetterISOLanguageName == "pt")
                    return Text;
                string aux = resmgr.Value.GetString(Text, ci);

                if (aux == null)
                {
                    aux = Text;
                }
                return aux;
            }
            catch (Exception)
            {

                return Text;
            }
        }
    }

}
