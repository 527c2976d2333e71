// Stand-in for the phone's launcher (no Android device here): the host's part and no more. It
// starts the app's MainLauncher activity on the main thread, prints what the screen shows and each
// alert with its buttons, takes the chosen button or the word "back" as input, and ends when the
// app closes.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.OS;

namespace Phone
{
    public sealed class Phone
    {
        static Thread mainthread;
        static readonly ManualResetEventSlim ready = new ManualResetEventSlim();

        readonly TextWriter output;
        readonly ConcurrentQueue<AlertDialog> pending = new ConcurrentQueue<AlertDialog>();
        readonly BlockingCollection<AlertDialog> alerts = new BlockingCollection<AlertDialog>();
        TaskCompletionSource<bool> closed = new TaskCompletionSource<bool>();

        /// <summary>
        /// The app's own folder on the phone, where its personal files go.
        /// </summary>
        public string FilesDir { get; }

        public Phone(TextWriter output, string filesDir = null)
        {
            this.output = output;
            FilesDir = filesDir ?? Path.Combine(AppContext.BaseDirectory, "data", "files");
            Host.Shown += s => write("screen: " + s);
            Host.StatusBarChanged += hidden => write("status bar: " + (hidden ? "hidden" : "shown"));
            Host.AlertShown += a =>
            {
                write("alert: " + (string.IsNullOrEmpty(a.Title) ? "" : a.Title + ": ") + a.Message + " "
                    + string.Join(" ", a.Buttons.Select(b => "[" + b + "]")));
                pending.Enqueue(a);
                alerts.Add(a);
            };
            Host.AppClosed += () =>
            {
                write("app closed");
                closed.TrySetResult(true);
            };
        }

        /// <summary>
        /// Completes when the app has closed.
        /// </summary>
        public Task Closed => closed.Task;

        /// <summary>
        /// Starts the app: its MainLauncher activity on the main thread.
        /// </summary>
        public void Launch()
        {
            startmainthread();
            closed = new TaskCompletionSource<bool>();
            // the personal folder of .NET on Linux is the documents folder
            Directory.CreateDirectory(FilesDir);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", FilesDir);
            Application.Context.StartActivity(FindLauncher());
        }

        /// <summary>
        /// A line of input: "back" presses the Back key, anything else chooses a button of the
        /// oldest alert on screen, by its text or its number.
        /// </summary>
        public void Input(string line)
        {
            line = (line ?? "").Trim();
            if (line.Length == 0) return;
            if (line.Equals("back", StringComparison.OrdinalIgnoreCase))
            {
                Host.PressBack();
                return;
            }
            if (!pending.TryPeek(out var a))
            {
                write("nothing to answer: " + line);
                return;
            }
            int n = Array.FindIndex(a.Buttons, b => b.Equals(line, StringComparison.OrdinalIgnoreCase));
            if (n < 0 && int.TryParse(line, out var k) && k >= 1 && k <= a.Buttons.Length) n = k - 1;
            if (n < 0)
            {
                write("no such button: " + line);
                return;
            }
            pending.TryDequeue(out _);
            a.Choose(n);
        }

        /// <summary>
        /// The next alert that the screen shows.
        /// </summary>
        public AlertDialog NextAlert(TimeSpan timeout) =>
            alerts.TryTake(out var a, timeout) ? a : throw new TimeoutException("no alert shown");

        /// <summary>
        /// Runs f on the main thread, as the phone's own events do.
        /// </summary>
        public static Task<T> OnMain<T>(Func<Task<T>> f)
        {
            startmainthread();
            var done = new TaskCompletionSource<T>();
            new Handler(Looper.MainLooper).Post(async () =>
            {
                try { done.SetResult(await f()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }

        public static Task OnMain(Func<Task> f) => OnMain(async () => { await f(); return true; });

        public static Task<T> OnMain<T>(Func<T> f) => OnMain(() => Task.FromResult(f()));

        static void startmainthread()
        {
            lock (ready)
            {
                if (mainthread != null) return;
                mainthread = new Thread(() =>
                {
                    Looper.PrepareMainLooper();
                    ready.Set();
                    Looper.Loop();
                }) { Name = "main", IsBackground = true };
                mainthread.Start();
            }
            ready.Wait();
        }

        /// <summary>
        /// The activity marked MainLauncher in the apps installed beside the phone: the assemblies
        /// here that are built against Android.
        /// </summary>
        static Type FindLauncher()
        {
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                bool android;
                try
                {
                    using var pe = new PEReader(File.OpenRead(file));
                    if (!pe.HasMetadata) continue;
                    var md = pe.GetMetadataReader();
                    android = md.IsAssembly && md.AssemblyReferences.Any(h => md.GetString(md.GetAssemblyReference(h).Name) == "Mono.Android");
                }
                catch (BadImageFormatException) { continue; }
                if (!android) continue;
                foreach (var t in Assembly.LoadFrom(file).GetTypes())
                {
                    var attr = t.GetCustomAttribute<ActivityAttribute>();
                    if (attr != null && attr.MainLauncher) return t;
                }
            }
            throw new InvalidOperationException("no app with a MainLauncher activity is installed");
        }

        void write(string line)
        {
            lock (output) output.WriteLine(line);
        }
    }

    static class Program
    {
        static int Main()
        {
            var phone = new Phone(Console.Out);
            phone.Launch();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) phone.Input(line);
            }) { IsBackground = true }.Start();
            while (!phone.Closed.Wait(200))
            {
                if (Looper.Crash != null) return 1;
            }
            return 0;
        }
    }
}
