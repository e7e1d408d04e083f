using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace TALLEMEX.Tests
{
    /// <summary>The phone for a test: starts the app as the device does (MainActivity.OnCreate) on a fresh app-data folder.</summary>
    public sealed class Phone : IDisposable
    {
        // One port for the whole run, so an address the app kept stays right for the next test.
        static readonly int port = FreePort();
        Microsoft.AspNetCore.Builder.WebApplication server;

        public string DataDir { get; }
        /// <summary>The server stand-in's address when the phone was started with one.</summary>
        public string Api { get; }
        /// <summary>The server stand-in's data, for a test to set up its input.</summary>
        public TALLEMEX.Server.Store Store => (TALLEMEX.Server.Store)server?.Services.GetService(typeof(TALLEMEX.Server.Store));

        static int FreePort()
        {
            var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            var p = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        Phone(bool withServer, string api = null)
        {
            api ??= $"http://127.0.0.1:{port}";
            if (withServer) server = TALLEMEX.Server.ServerApp.Start(api);
            Api = api;
            DataDir = Path.Combine(Path.GetTempPath(), "tallemex-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            Environment.SetEnvironmentVariable("TALLEMEX_DATA", DataDir);
            Environment.SetEnvironmentVariable("TALLEMEX_API", api);
            System.Reflection.Assembly.Load("TALLEMEX.Droid");
            Android.App.Application.Launch();
        }

        /// <summary>Starts the app, with a fresh server stand-in (seed data) unless told otherwise (then nothing answers).</summary>
        public static Phone Start(bool withServer = true) => new Phone(withServer);

        /// <summary>Starts the app against a server the test started itself (its address).</summary>
        public static Phone Start(string api) => new Phone(false, api);

        /// <summary>Starts the app again on the same folder, as after the process was killed.</summary>
        public void Restart()
        {
            EndProcess();
            Android.App.Application.Launch();
        }

        /// <summary>The app goes to the background and is opened again.</summary>
        public Phone Resume()
        {
            var activity = Android.App.Application.Current;
            activity.MoveTaskToBack(true);
            activity.BringToFront();
            return this;
        }

        public Page Page => Screen.CurrentPage;
        public Dialog Dialog => Screen.Dialogs.LastOrDefault();
        public System.Collections.Generic.List<Item> Items => Xamarin.Forms.Platform.Android.Items.OnScreen();

        /// <summary>The first item on the screen whose text (or placeholder) contains the text; fails when none does.</summary>
        public Item Find(string text) => Items.FirstOrDefault(i => i.Text != null && i.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
            ?? throw new InvalidOperationException($"'{text}' is not on the screen:\n{this}");

        public bool Shows(string text) => Items.Any(i => i.Text != null && i.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);

        public Phone Tap(string text) { (Items.FirstOrDefault(i => i.CanTap && i.Text != null && i.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0) ?? Find(text)).Tap(); return this; }
        public Phone Type(string textOrPlaceholder, string value) { Items.First(i => i.CanType && i.Text.IndexOf(textOrPlaceholder, StringComparison.OrdinalIgnoreCase) >= 0).Type(value); return this; }
        public Phone Answer(string button) { (Dialog ?? throw new InvalidOperationException("no dialog is open:\n" + this)).Answer(button); return this; }
        public Phone Back() { Android.App.Application.Current.OnBackPressed(); return this; }

        /// <summary>Pumps the main thread until the condition holds (work on the network included); fails after the timeout.</summary>
        public Phone WaitFor(Func<bool> condition, int seconds = 30)
        {
            if (!Headless.RunUntil(condition, TimeSpan.FromSeconds(seconds))) throw new TimeoutException("Condition not met; the screen:\n" + this);
            return this;
        }

        public Phone WaitFor(string text, int seconds = 30) => WaitFor(() => Shows(text), seconds);
        public Phone Pump() { Headless.RunUntilIdle(); return this; }

        public override string ToString() => string.Join("\n", Items.Select((i, n) => $"{n + 1}. {i}"));

        public void Dispose()
        {
            EndProcess();
            if (server != null) System.Threading.Tasks.Task.Run(() => server.StopAsync()).GetAwaiter().GetResult(); // off the headless main thread, which nothing pumps here
            (server as IDisposable)?.Dispose();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }

        /// <summary>What ends with the app's process: its windows, its chat client and the statics Forms keeps.</summary>
        void EndProcess()
        {
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0) Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(false);
            Screen.Dialogs.Clear();
            Android.App.Application.Current?.Finish();
            // its chat client, which the app keeps in a static
            if (typeof(_TALLEMEX.Service.MessageService).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null) is _TALLEMEX.Service.MessageService chat)
            {
                System.Threading.Tasks.Task.Run(() => chat.Disconnect()).GetAwaiter().GetResult();
                chat.ClearInstance();
            }
            // and its MessagingCenter subscriptions, which would answer the next start's messages (Forms keeps them in a static)
            typeof(MessagingCenter).GetMethod("ClearSubscribers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.Invoke(null, null);
        }
    }
}
