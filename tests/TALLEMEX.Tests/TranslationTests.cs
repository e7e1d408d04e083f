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
        // The language picked on the login screen is backed up; every translator built afterwards shows its texts in it.
        [Fact]
        public void ChosenSpanishTranslatesTextsAndAllCapsLabels()
        {
            var dir = Path.Combine(Path.GetTempPath(), "tallemex-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("TALLEMEX_DATA", dir);
            System.Reflection.Assembly.Load("TALLEMEX.Droid");
            Xamarin.Forms.Forms.Init(Android.App.Application.Context, null);
            try
            {
                Assert.Equal("Esqueci minha senha", new TranslateExtension().TranslateText("Esqueci minha senha"));

                new BackupService().WriteLastBackup<LanguageSelecionApp>(new List<LanguageSelecionApp>
                {
                    new LanguageSelecionApp { Flag = "brazil.png", LanguageSelected = "pt" },
                    new LanguageSelecionApp { IsSelected = true, Flag = "spanish.png", LanguageSelected = "es" },
                }, string.Empty);

                var translate = new TranslateExtension();
                Assert.Equal("Olvidé mi contraseña", translate.TranslateText("Esqueci minha senha"));
                Assert.Equal("BLOQUEAR CONTACTO", translate.TranslateText("BLOQUEAR CONTATO"));
                Assert.Equal("Sin clave en la tabla", translate.TranslateText("Sin clave en la tabla"));
            }
            finally
            {
                try { Directory.Delete(dir, true); } catch (IOException) { }
            }
        }
    }
}
