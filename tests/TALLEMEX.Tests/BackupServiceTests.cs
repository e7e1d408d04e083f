using System;
using System.IO;
using System.Linq;
using _TALLEMEX;
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using Xunit;

namespace TALLEMEX.Tests
{
    public class BackupServiceTests
    {
        // App's "userLogin" handler keeps the session through BackupService (Login, and for a badge
        // login the event it carries); the next start reads the token and the current event back.
        [Fact]
        public void SignInBackupIsReadBackAtTheNextStart()
        {
            var dataDir = Path.Combine(Path.GetTempPath(), "tallemex-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("TALLEMEX_DATA", dataDir);
            System.Reflection.Assembly.Load("TALLEMEX.Droid");
            Xamarin.Forms.Forms.Init(Android.App.Application.Context, null);
            try
            {
                var login = new Login { Token = "tok-1", codigousuario = 0, nome = "Ana", evento = new Eventos { codigoevento = 7, nomeevento = "Expo" } };

                var serviceBackup = new BackupService();
                serviceBackup.DeleteFilesBackup();
                serviceBackup.WriteLastBackup(login);
                login.evento.eventoatual = true;
                serviceBackup.WriteLastBackup<Eventos>(new[] { login.evento }, string.Empty);

                var next = new BackupService();
                Assert.Equal("Bearer tok-1", new Constants().GetTokens());
                Assert.Equal("Ana", next.ReadLastBackup<Login>().nome);
                Assert.Equal("Expo", next.ReadLastBackup<Eventos>(true).Single(e => e.eventoatual).nomeevento);
            }
            finally
            {
                try { Directory.Delete(dataDir, true); } catch (IOException) { }
            }
        }
    }
}
