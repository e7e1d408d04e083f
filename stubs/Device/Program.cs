/*
 * Stand-in for the phone: starts the app as Android does (the launcher activity's OnCreate), then
 * shows the visible page as numbered text and takes a person's commands from standard input (a
 * piped file replays a run). The app-data folder is TALLEMEX_DATA, the server TALLEMEX_API. What the app does
 * outside itself (an address opened, an e-mail composed, a number dialled, a file shared or saved) is printed as it happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms.Platform.Android;

const string Help = "tap N | type N text | back | home | resume | answer yes/no/<button>/<text> | photo PATH|none (camera/gallery) | scan TEXT (QR) | network on|off\n"
    + "permission granted|denied (what the permission requests answer) | push key=value ... | fetch USER (the server's pending pushes) | notifications | open N (a notification) | wait [seconds] | quit";

Environment.SetEnvironmentVariable("TALLEMEX_DATA", Environment.GetEnvironmentVariable("TALLEMEX_DATA") ?? System.IO.Path.GetFullPath("tallemex-device-data"));
var server = (Environment.GetEnvironmentVariable("TALLEMEX_API") ?? "http://127.0.0.1:5080").TrimEnd('/');
Environment.SetEnvironmentVariable("TALLEMEX_API", server);
Console.WriteLine($"TALLEMEX device stand-in. App data: {Environment.GetEnvironmentVariable("TALLEMEX_DATA")}, server: {server}");
Console.WriteLine(Help);

// What the app asked of the phone outside itself, as the stand-ins record it (each record's count and its n-th entry),
// and the files it saved where the user finds them (its external folders): Tell prints what is new since it last did.
var outside = new (Func<int> Count, Func<int, string> Line)[]
{
    (() => Headless.OpenedUris.Count, i => Said(Headless.OpenedUris[i].ToString())),
    (() => Xamarin.Essentials.Launcher.Opened.Count, i => Said(Xamarin.Essentials.Launcher.Opened[i])),
    (() => Xamarin.Essentials.PhoneDialer.Dialed.Count, i => "dialled: " + Xamarin.Essentials.PhoneDialer.Dialed[i]),
    (() => Xamarin.Essentials.Share.Shared.Count, i => "shared: " + Xamarin.Essentials.Share.Shared[i]),
    (() => Plugin.Permissions.CrossPermissions.SettingsOpened, i => "opened: the app's settings"),
    (() => Plugin.LatestVersion.CrossLatestVersion.StoreOpened, i => "opened: the app's page in the store"),
};
var told = new int[outside.Length];
var external = System.IO.Path.Combine(Environment.GetEnvironmentVariable("TALLEMEX_DATA"), "external");
var saved = Files();

// The app's package: its assembly is loaded as the system loads the APK.
System.Reflection.Assembly.Load("TALLEMEX.Droid");
Run(() => Android.App.Application.Launch());
Show();

// Input is read aside so the screen keeps updating while the app works (an answer from the server, a timer).
var input = new System.Collections.Concurrent.BlockingCollection<string>();
System.Threading.Tasks.Task.Run(() => { string l; while ((l = Console.ReadLine()) != null) input.Add(l); input.CompleteAdding(); });
var shown = Screenshot();
Android.App.Activity app = null; // the app's activity, kept while it is in the background
while (!input.IsCompleted)
{
    if (!input.TryTake(out var line, 50))
    {
        Run(Headless.RunPending);
        Run(Tell);
        if (Screenshot() != shown) Show();
        continue;
    }
    line = line.Trim();
    if (line.Length == 0 || line.StartsWith("#")) continue;
    if (Console.IsInputRedirected) Console.WriteLine("> " + line);
    var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    var cmd = parts[0].ToLowerInvariant();
    app = Android.App.Application.Current ?? app;
    if (cmd == "quit" || cmd == "exit") break;
    Run(() =>
    {
        switch (cmd)
        {
            case "tap": Pick(parts).Tap(); break;
            case "type": Pick(parts).Type(parts.Length > 2 ? parts[2] : ""); break;
            case "back": (Android.App.Application.Current ?? throw new InvalidOperationException("the app is in the background")).OnBackPressed(); break;
            case "home": app?.MoveTaskToBack(true); break;
            case "resume": if (Android.App.Application.Current == null && app?.IsFinishing == false) app.BringToFront(); break;
            case "answer": Answer(line.Substring(6).Trim()); break;
            case "push":
                var data = Regex.Matches(line.Substring(4), @"(\w+)=(.*?)(?=\s+\w+=|$)").ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value.Trim());
                Firebase.Messaging.FirebaseMessagingService.Deliver(data);
                break;
            case "fetch":
                var json = new System.Net.Http.HttpClient().GetStringAsync($"{server}/push/pending?user={parts[1]}").Result;
                var pushes = System.Text.Json.JsonDocument.Parse(json).RootElement.GetProperty("pushes").EnumerateArray().ToList();
                Console.WriteLine($"{pushes.Count} push(es)");
                foreach (var p in pushes)
                    Firebase.Messaging.FirebaseMessagingService.Deliver(p.EnumerateObject().ToDictionary(x => x.Name, x => x.Value.ValueKind == System.Text.Json.JsonValueKind.String ? x.Value.GetString() : x.Value.ToString()));
                break;
            case "photo": Plugin.Media.CrossMedia.Photo = parts[1] == "none" ? null : System.IO.Path.GetFullPath(parts[1]); return;
            case "scan": Console.WriteLine($"{ZXing.Net.Mobile.Forms.ZXingScannerView.Scan(line.Substring(5).Trim())} scanner(s) read it"); break;
            case "network": Xamarin.Essentials.Connectivity.NetworkAccess = parts[1] == "off" ? Xamarin.Essentials.NetworkAccess.None : Xamarin.Essentials.NetworkAccess.Internet; return;
            case "permission": Plugin.Permissions.CrossPermissions.Answer = parts[1] == "denied" ? Plugin.Permissions.Abstractions.PermissionStatus.Denied : Plugin.Permissions.Abstractions.PermissionStatus.Granted; return;
            case "notifications": Notifications(); return;
            case "open":
                var note = Android.App.NotificationManager.FromContext(Android.App.Application.Context).GetActiveNotifications()[int.Parse(parts[1]) - 1];
                note.Notification.ContentIntent.Send();
                break;
            case "wait":
                Headless.RunUntilIdle();
                if (parts.Length > 1) Headless.AdvanceTime(TimeSpan.FromSeconds(double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)));
                break;
            default: Console.WriteLine(Help); return;
        }
        Headless.RunUntilIdle();
        Show();
    });
}

static void Run(Action action)
{
    try { action(); }
    catch (Exception e) { Console.WriteLine("! " + (e is AggregateException a ? a.InnerException : e)); }
}

static Item Pick(string[] parts)
{
    var items = Items.OnScreen();
    if (parts.Length < 2 || !int.TryParse(parts[1], out var n) || n < 1 || n > items.Count) throw new ArgumentException("no item with that number");
    return items[n - 1];
}

static void Answer(string text) => (Screen.Dialogs.LastOrDefault() ?? throw new InvalidOperationException("no dialog is open")).Answer(text);

// An address the app opened; a mailto: one composes an e-mail (to, then the fields the app filled in).
static string Said(string address) => address.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase)
    ? "e-mail: to " + Uri.UnescapeDataString(Regex.Replace(address.Substring(7), @"[?&](\w+)=", " $1 ")) : "opened: " + address;

static void Notifications()
{
    var active = Android.App.NotificationManager.FromContext(Android.App.Application.Context).GetActiveNotifications();
    if (active.Length == 0) Console.WriteLine("(no notifications)");
    for (int i = 0; i < active.Length; i++)
    {
        var extras = active[i].Notification.Extras;
        Console.WriteLine($"  n{i + 1}. #{active[i].Id} {extras.GetString(Android.App.Notification.ExtraTitle)}: {extras.GetString(Android.App.Notification.ExtraText)}");
    }
}

string Screenshot()
{
    if (Android.App.Application.Current == null) return "(the app is not on the screen)";
    var items = Items.OnScreen();
    return string.Join("\n", items.Select((item, i) => $"{i + 1,3}. {item.Kind,-9} {item.Text}"));
}

Dictionary<string, DateTime> Files() => System.IO.Directory.Exists(external)
    ? System.IO.Directory.EnumerateFiles(external, "*", System.IO.SearchOption.AllDirectories).ToDictionary(f => f, System.IO.File.GetLastWriteTimeUtc) : new();

void Tell()
{
    var now = Files();
    foreach (var file in now.Keys.Where(f => !saved.TryGetValue(f, out var time) || time != now[f])) Console.WriteLine("saved: " + file);
    saved = now;
    for (int k = 0; k < outside.Length; k++)
        for (; told[k] < outside[k].Count(); told[k]++) Console.WriteLine(outside[k].Line(told[k]));
}

void Show()
{
    Tell();
    shown = Screenshot();
    Console.WriteLine(new string('-', 60) + "\n" + shown);
}
