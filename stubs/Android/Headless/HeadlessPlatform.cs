/*
 * Stand-in for what Xamarin.Forms.Platform.Android sets up on a device: the headless Forms platform
 * (IPlatformServices with RuntimePlatform "Android", a main-thread queue, a SynchronizationContext,
 * virtual-clock timers, an animation ticker that finishes at once, system resources and the
 * Application.Properties store in the app-data folder): all that Forms needs off a device, no renderer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The phone's main thread, clock and app-data folder; the device and the tests drive it.</summary>
    public static class Headless
    {
        static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        static readonly List<Exception> errors = new List<Exception>();
        static readonly List<(TimeSpan due, TimeSpan interval, Func<bool> callback)> timers = new List<(TimeSpan, TimeSpan, Func<bool>)>();
        static Thread mainThread;
        static int running;

        /// <summary>The app's private folder (Context.FilesDir): TALLEMEX_DATA, else a folder under the temp folder.</summary>
        public static string DataDir { get; internal set; }
        /// <summary>Virtual time since Forms.Init; timers fire when it passes their due time.</summary>
        public static TimeSpan Now { get; private set; }
        /// <summary>The addresses the app opened through Device.OpenUri (a browser, the mail client), in order.</summary>
        public static List<Uri> OpenedUris { get; } = new List<Uri>();
        public static Uri LastOpenedUri { get { lock (OpenedUris) return OpenedUris.LastOrDefault(); } }
        public static bool Quit { get; internal set; }

        internal static void Install()
        {
            DataDir = Environment.GetEnvironmentVariable("TALLEMEX_DATA");
            if (string.IsNullOrEmpty(DataDir)) DataDir = Path.Combine(Path.GetTempPath(), "tallemex-data");
            Directory.CreateDirectory(DataDir);
            // Android's MyDocuments is the app's private folder too (the contact store's database5.db lives there)
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", DataDir);
            mainThread = Thread.CurrentThread;
            while (queue.TryDequeue(out _)) { }
            lock (timers) timers.Clear();
            errors.Clear();
            Now = TimeSpan.Zero;
            Quit = false;
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            Device.SetFlags(new List<string>());
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            DependencyService.RegisterSingleton<IDeserializer>(new PropertyStore());
            Screen.Install();
        }

        internal static void Post(Action action) => queue.Enqueue(action);

        /// <summary>Runs the work queued for the main thread (and what it queues), then refreshes the screen; rethrows a failure.</summary>
        public static void RunPending()
        {
            if (Thread.CurrentThread != mainThread || Interlocked.Exchange(ref running, 1) == 1) return;
            try
            {
                for (int n = 0; n < 100000 && queue.TryDequeue(out var action); n++)
                {
                    try { action(); } catch (Exception e) { errors.Add(e); }
                }
                Screen.Refresh();
            }
            finally { running = 0; }
            if (errors.Count > 0)
            {
                var e = errors[0];
                errors.Clear();
                throw new AggregateException("Work on the main thread failed", e);
            }
        }

        /// <summary>Pumps the main thread until the condition holds or the time (real) runs out; true when it holds.</summary>
        public static bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                RunPending();
                if (condition()) return true;
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(10);
            }
        }

        /// <summary>Pumps until nothing has arrived on the main thread for the quiet time (or the timeout passes).</summary>
        public static void RunUntilIdle(int quietMs = 300, int timeoutMs = 15000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            var quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < end)
            {
                bool had = !queue.IsEmpty;
                RunPending();
                if (had) quietSince = DateTime.UtcNow;
                else if ((DateTime.UtcNow - quietSince).TotalMilliseconds >= quietMs) return;
                Thread.Sleep(10);
            }
        }

        /// <summary>Moves the virtual clock, firing each timer that falls due (again while it returns true).</summary>
        public static void AdvanceTime(TimeSpan span)
        {
            var end = Now + span;
            while (true)
            {
                (TimeSpan due, TimeSpan interval, Func<bool> callback) next;
                lock (timers)
                {
                    var due = timers.Where(t => t.due <= end).OrderBy(t => t.due).ToList();
                    if (due.Count == 0) break;
                    next = due[0];
                    timers.Remove(next);
                }
                Now = next.due;
                bool again = false;
                try { again = next.callback(); } catch (Exception e) { errors.Add(e); }
                if (again) lock (timers) timers.Add((Now + next.interval, next.interval, next.callback));
                RunPending();
            }
            Now = end;
            RunPending();
        }

        class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
        }

        class PlatformServices : IPlatformServices
        {
            /// <summary>
            /// IsInvokeRequired is always false in this stub, unlike the Android platform, which
            /// reports true off the main looper; BeginInvokeOnMainThread only queues the work, and
            /// it runs when RunPending is called on the thread that ran Install.
            /// </summary>
            public bool IsInvokeRequired => false;
            /// <summary>
            /// The theme is fixed at Light in this stub, while Android follows the device's night
            /// mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;
            public void BeginInvokeOnMainThread(Action action) => queue.Enqueue(action);
            public Ticker CreateTicker() => new ImmediateTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
            public string GetHash(string input) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
            /// <summary>
            /// Every name gives Color.Default in this stub, whereas Android resolves its named
            /// platform colors, such as the accent color.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;
            /// <summary>
            /// The address is only recorded here; Android starts a view intent for it.
            /// </summary>
            public void OpenUriAction(Uri uri) { lock (OpenedUris) OpenedUris.Add(uri); }
            public void QuitApplication() => Quit = true;
            public IIsolatedStorageFile GetUserStoreForApplication() => new Storage(Path.Combine(DataDir, "isolated"));
            /// <summary>
            /// This stub estimates size from the text instead of measuring a native view: 8 units
            /// per character with at least 4 characters, 20 high, capped by the width constraint.
            /// For example, "OK" gives min(width, 32) by 20.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? "";
                return new SizeRequest(new Size(Math.Min(widthConstraint, 8 * Math.Max(text.Length, 4)), 20));
            }
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
                NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Title => 24, NamedSize.Subtitle => 16,
                NamedSize.Header => 96, _ => 14
            };
            /// <summary>
            /// Timers run on the virtual clock in this stub and fire only inside AdvanceTime, while
            /// Android posts them to a handler in real time.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                lock (timers) timers.Add((Now + interval, interval, callback));
            }
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                if (uri.IsFile) return Task.FromResult<Stream>(File.OpenRead(uri.LocalPath));
                return new System.Net.Http.HttpClient().GetStreamAsync(uri, cancellationToken);
            }
        }

        /// <summary>Animations end at once with their final values.</summary>
        class ImmediateTicker : Ticker
        {
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
            /// <summary>
            /// Each animation is finished as soon as it is inserted, so it jumps to its final
            /// values; Android steps animations frame by frame.
            /// </summary>
            public override int Insert(Func<long, bool> timeout)
            {
                var id = base.Insert(timeout);
                SendFinish();
                return id;
            }
        }

        class PhoneInfo : DeviceInfo
        {
            /// <summary>
            /// The screen is fixed at 1080 by 1920 pixels at scale 3, while Android reads the
            /// display's metrics.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// These styles carry no setters in this stub, while Android fills them from the
            /// theme's text appearances.
            /// </summary>
            public IResourceDictionary GetSystemResources()
            {
                var d = new ResourceDictionary();
                foreach (var key in new[] { Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.BodyStyleKey,
                    Device.Styles.CaptionStyleKey, Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey })
                    d[key] = new Style(typeof(Label));
                return d;
            }
        }

        /// <summary>Application.Properties, kept as the device keeps them: a DataContract file in the app's folder.</summary>
        class PropertyStore : IDeserializer
        {
            static string FilePath => Path.Combine(DataDir, "PropertyStore.forms");
            static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                if (!File.Exists(FilePath)) return Task.FromResult<IDictionary<string, object>>(null);
                using (var stream = File.OpenRead(FilePath))
                    return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)serializer.ReadObject(stream));
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                var tmp = FilePath + ".tmp";
                using (var stream = File.Create(tmp))
                    serializer.WriteObject(stream, new Dictionary<string, object>(properties));
                File.Move(tmp, FilePath, true);
                return Task.CompletedTask;
            }
        }

        class Storage : IIsolatedStorageFile
        {
            readonly string root;
            public Storage(string root) { this.root = root; Directory.CreateDirectory(root); }
            string P(string path) => Path.Combine(root, path);
            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(P(path)); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(P(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(P(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(P(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(P(path), mode, access));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(P(path), mode, access, share));
        }
    }
}
