/*
 * Checks translation with Spanish chosen: a language-selection backup with the Spanish entry
 * marked selected is written under a fresh data folder, then TranslateExtension translates an
 * all-caps label and passes through a text with no entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using _TALLEMEX.Helpers;
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using Xunit;

namespace TALLEMEX.Tests
{
    public class TranslationTests
    {
        // With a language chosen, an all-caps label is translated from its entry, and a text with no entry is shown as it is.
        [Fact]
        public void AllCapsLabelsAndTextsWithoutAnEntry()
        {
            // The GUID in the folder name keeps each run apart, and the finally block deletes the
            // folder.
            var dir = Path.Combine(Path.GetTempPath(), "tallemex-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("TALLEMEX_DATA", dir);
            System.Reflection.Assembly.Load("TALLEMEX.Droid");
            Xamarin.Forms.Forms.Init(Android.App.Application.Context, null);
            try
            {
                // Only the "es" entry has IsSelected set, so Spanish is the chosen language.
                new BackupService().WriteLastBackup<LanguageSelecionApp>(new List<LanguageSelecionApp>
                {
                    new LanguageSelecionApp { Flag = "brazil.png", LanguageSelected = "pt" },
                    new LanguageSelecionApp { IsSelected = true, Flag = "spanish.png", LanguageSelected = "es" },
                }, string.Empty);

                var translate = new TranslateExtension();
                Assert.Equal("BLOQUEAR CONTACTO", translate.TranslateText("BLOQUEAR CONTATO"));
                Assert.Equal("Sin clave en la tabla", translate.TranslateText("Sin clave en la tabla"));
            }
            finally
            {
                // An IOException during cleanup is swallowed so it cannot fail a test that already
                // passed.
                try { Directory.Delete(dir, true); } catch (IOException) { }
            }
        }
    }
}
