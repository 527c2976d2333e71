// Stand-in for the phone that runs the app (Mono.Android is not served here): what the launcher
// in stubs/Phone sees and sets. Android's own code reports to it; it is no Android API.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.OS;

namespace Android
{
    public static class Host
    {
        static bool powersave;
        static bool statusbarhidden;

        /// <summary>
        /// Something the screen shows, such as a page.
        /// </summary>
        public static event Action<string> Shown;
        public static event Action<AlertDialog> AlertShown;
        public static event Action<bool> StatusBarChanged;
        /// <summary>
        /// Raised when the app's last activity has finished.
        /// </summary>
        public static event Action AppClosed;
        public static event EventHandler PowerSaveModeChanged;

        /// <summary>
        /// The folder the app's Assets/ were installed to.
        /// </summary>
        public static string AssetsPath { get; } = Path.Combine(AppContext.BaseDirectory, "Assets");

        internal static readonly List<Activity> activities = new List<Activity>();

        public static Activity CurrentActivity
        {
            get { lock (activities) return activities.Count > 0 ? activities[activities.Count - 1] : null; }
        }

        public static bool StatusBarHidden
        {
            get { return statusbarhidden; }
            internal set
            {
                if (statusbarhidden == value) return;
                statusbarhidden = value;
                StatusBarChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// The phone's power-save mode; a change is broadcast on the main thread.
        /// </summary>
        public static bool PowerSaveMode
        {
            get { return powersave; }
            set
            {
                if (powersave == value) return;
                powersave = value;
                Looper.Post(() => PowerSaveModeChanged?.Invoke(null, EventArgs.Empty));
            }
        }

        /// <summary>
        /// The Back key: handed to the activity on top, on the main thread.
        /// </summary>
        public static void PressBack()
        {
            Looper.Post(() => CurrentActivity?.OnBackPressed());
        }

        public static void Show(string what) => Shown?.Invoke(what);

        public static void ShowAlert(AlertDialog dialog) => AlertShown?.Invoke(dialog);

        internal static void Closed() => AppClosed?.Invoke();
    }
}
