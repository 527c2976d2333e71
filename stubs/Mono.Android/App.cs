// Stand-in for Android.App, Android.Content, Android.Net and Android.Support.V7.App (Mono.Android
// is not served here): activities with their lifecycle, intents and their resolution, assets.
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string[] DataSchemes { get; set; }
        public string[] DataPaths { get; set; }
        public bool AutoVerify { get; set; }
    }

    public class Activity : Context
    {
        public Intent Intent { get; private set; }
        public Window Window { get; } = new Window();
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnDestroy() { }

        /// <summary>
        /// Back with nothing to handle it finishes the activity.
        /// </summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            Looper.Post(() =>
            {
                OnDestroy();
                bool last;
                lock (Host.activities)
                {
                    Host.activities.Remove(this);
                    last = Host.activities.Count == 0;
                }
                if (last) Host.Closed();
            });
        }

        /// <summary>
        /// Finishes every activity of the app.
        /// </summary>
        public void FinishAffinity()
        {
            Activity[] all;
            lock (Host.activities) all = Host.activities.ToArray();
            foreach (var a in all) a.Finish();
        }

        internal void Launch(Intent intent)
        {
            Intent = intent;
            lock (Host.activities) Host.activities.Add(this);
            // OnCreate always gets a null bundle, because this stub never saves or restores
            // activity state.
            OnCreate(null);
            if (IsFinishing) return;
            OnStart();
            OnResume();
        }
    }

    public sealed class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    /// <summary>
    /// A dialog with a message and up to three buttons, shown by the phone.
    /// </summary>
    public sealed class AlertDialog
    {
        readonly Action<int> onchoose;

        /// <summary>
        /// Android builds dialogs through AlertDialog.Builder; this public constructor exists only
        /// in this stub.
        /// </summary>
        public AlertDialog(string title, string message, string[] buttons, Action<int> onchoose)
        {
            Title = title;
            Message = message;
            Buttons = buttons;
            this.onchoose = onchoose;
        }

        public string Title { get; }
        public string Message { get; }
        public string[] Buttons { get; }

        public void Show() => Host.ShowAlert(this);

        /// <summary>
        /// The user taps button n: handled on the main thread.
        /// </summary>
        public void Choose(int n) => Looper.Post(() => onchoose(n));
    }
}

namespace Android.App
{
    static class ActivityManager
    {
        /// <summary>
        /// The activity for an intent: the one it names, else the one whose IntentFilter has its
        /// action and lists its URI's scheme.
        /// </summary>
        public static Type Resolve(Intent intent)
        {
            if (intent.Component != null) return intent.Component;
            string scheme = intent.Data?.Scheme;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch { continue; }
                foreach (var t in types.Where(t => typeof(Activity).IsAssignableFrom(t)))
                {
                    foreach (IntentFilterAttribute f in t.GetCustomAttributes(typeof(IntentFilterAttribute), false))
                    {
                        // This stub does not check Categories or DataPaths, and it lets an intent
                        // with no URI match a filter that lists schemes. Android, by contrast,
                        // requires CATEGORY_DEFAULT in the filter for an implicit StartActivity,
                        // rejects a URI-less intent against a filter that has schemes, and
                        // compares schemes case-sensitively.
                        if (f.Actions.Contains(intent.Action)
                            && (scheme == null || (f.DataSchemes ?? new string[0]).Any(s => string.Equals(s, scheme, StringComparison.OrdinalIgnoreCase))))
                            return t;
                    }
                }
            }
            return null;
        }
    }
}

namespace Android.Content
{
    public abstract class Context
    {
        public AssetManager Assets { get; } = new AssetManager();

        /// <summary>
        /// Starts the activity that the intent resolves to, on the main thread.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            var type = App.ActivityManager.Resolve(intent)
                ?? throw new ActivityNotFoundException("No Activity found to handle " + intent);
            Looper.Post(() => ((App.Activity)Activator.CreateInstance(type)).Launch(intent));
        }

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class Intent
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        public Intent(string action, Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context context, Type type)
        {
            Action = ActionMain;
            Component = type;
        }

        public string Action { get; }
        public Net.Uri Data { get; }
        public Type Component { get; }

        public override string ToString() => "Intent { act=" + Action + (Data != null ? " dat=" + Data : "") + " }";
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { SingleTop }
}

namespace Android.Content.Res
{
    public sealed class AssetManager
    {
        /// <summary>
        /// A file of the app's Assets/ folder.
        /// </summary>
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(Host.AssetsPath, fileName));
    }
}

namespace Android.Net
{
    public sealed class Uri
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme
        {
            get
            {
                int i = text.IndexOf(':');
                return i > 0 ? text.Substring(0, i) : null;
            }
        }

        public override string ToString() => text;
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}
