/*
 * Formats phone input in an Entry as the user types. The constructor picks a digit-grouping regex
 * from the device culture, or from a saved language entry marked as selected. On each text change
 * the handler strips non-digits, matches them against Pattern and rewrites the text through
 * Replacement. Text longer than MaxLength loses its last character instead.
 */
using _TALLEMEX.Models;
using Plugin.Multilingual;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace _TALLEMEX.UI.Behaviors
{
    public class MaskedTelefoneBehavior : Behavior<Entry>
    {
        public int MaxLength { get; set; } = 19;
        /// <summary>
        /// Group 1 is an optional two-digit country code and gets a '+' prefix only when it
        /// matched. Under the pt pattern, "11987654321" gives "(11) 98765-4321".
        /// </summary>
        public MatchEvaluator Replacement { get; set; } =
            m => $"{(string.IsNullOrEmpty(m.Groups[1].Value) ? "" : "+" + m.Groups[1].Value + " ")}({m.Groups[2].Value}) {m.Groups[3].Value}-{m.Groups[4].Value}";

        public MaskedTelefoneBehavior()
        {
            CultureInfo culture = CrossMultilingual.Current.DeviceCultureInfo;

            Service.BackupService backupService = new Service.BackupService();

            // Every selected entry overwrites culture, so the last selected one wins.
            foreach (var res in backupService.ReadLastBackup<LanguageSelecionApp>(true, string.Empty))
            {

                if (res.IsSelected)
                {
                    culture = CrossMultilingual.Current.GetCultureInfo(res.LanguageSelected);
                }
            }
            if (culture.TwoLetterISOLanguageName == "pt")
            {
                // Group 3 takes four or five digits, so ten- and eleven-digit numbers both match;
                // with thirteen digits the first two become the country code.
                Pattern = @"^(\d{2})?(\d{2})(\d?\d{4})(\d{4})$";
            }
            if (culture.TwoLetterISOLanguageName == "es")
            {
                Pattern = @"^(\d{2})?(\d{2})(\d{4})(\d{4})$";
            }
            if (culture.TwoLetterISOLanguageName == "en")
            {
                Pattern = @"^(\d{2})?(\d{3})(\d{3})(\d{4})$";
            }
        }
        public String Pattern { get; set; }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += Bindable_TextChanged;
            base.OnAttachedTo(bindable);
        }
        private void Bindable_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;

            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                return;
            }
            else if (e.NewTextValue.Length > MaxLength)
            {
                entry.Text = e.NewTextValue.Remove(e.NewTextValue.Length - 1);
                return;
            }

            if (Pattern == null)
            {
                return;
            }

            string unmasked = Regex.Replace(entry.Text, "[^\\d]", "");
            // Setting Text raises TextChanged again; because non-digits are stripped first, the
            // masked text reformats to itself.
            entry.Text = Regex.Replace(unmasked, Pattern, Replacement);
        }
        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= Bindable_TextChanged;
            base.OnDetachingFrom(bindable);
        }
    }
}
