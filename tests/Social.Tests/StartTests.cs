/*
 * Launches the app and checks the startup path: the order of shown screens, the navigation layout,
 * the database file, and the connection kind and power state recorded before the events page
 * appears. Other tests cover the Back button, with and without an open sign-in dialog, and scroll
 * bars that the MyScrollView renderer keeps hidden. Host events, environment variables and power
 * mode are changed around each step and restored where later tests depend on them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Plugin.Connectivity;
using Social.Droid;
using Social.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Social.Tests
{
    public class StartTests : AppTest
    {
        public StartTests(PhoneFixture fx) : base(fx) { }

        [Fact]
        public async Task StartShowsMainPageThenTheEventsAndRecordsTheDevice()
        {
            // Power saving is on before launch, so the recorded power state should be 1.
            await Main(() => { Host.PowerSaveMode = true; });
            // Clears the values first so that what is captured comes from this launch alone.
            await Main(() => { App.connectType = null; vars.powerstate = 0; });
            var screens = new List<string>();
            string type = null;
            int power = 0;
            // Captures connectType and powerstate at the moment ConferenceMenu is shown.
            Action<string> shown = s =>
            {
                screens.Add(s);
                if (s == "Social.Views.ConferenceMenu") { type = App.connectType; power = vars.powerstate; }
            };
            Host.Shown += shown;
            // The handler is removed in finally so later tests do not keep adding screens.
            try { await Launch(); } finally { Host.Shown -= shown; }

            Assert.Equal(new[] { "Social.Views.MainPage", "Social.Views.DrawerMenu \"Меню\"", "Social.Views.ConferenceMenu" }, screens.Take(3));
            Assert.True(Host.StatusBarHidden);
            Assert.Same(vars.mainp, vars.nav1.RootPage);
            Assert.IsType<Drawer>(vars.nav1.CurrentPage);
            Assert.Same(vars.mp, ((Drawer)vars.nav1.CurrentPage).Detail);
            Assert.True(File.Exists(Path.Combine(fx.Phone.FilesDir, "social.db")));
            // recorded by MainPage before the events page appeared
            var kinds = CrossConnectivity.Current.ConnectionTypes.ToList();
            Assert.Equal(kinds.Count == 0 ? "None" : string.Join(", ", kinds), type);
            Assert.Equal(1, power);

            Host.PowerSaveMode = false;
            // Turning power saving off updates powerstate without a relaunch.
            await Until(() => vars.powerstate == (int)EnergySaverStatus.Off);

            // a copy over a larger file leaves nothing of it behind
            var files = Path.Combine(Path.GetTempPath(), "social-copy-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(files);
            // A zero-filled 10000-byte file sits where the database is copied.
            File.WriteAllBytes(Path.Combine(files, "social.db"), new byte[10000]);
            var documents = Environment.GetEnvironmentVariable("XDG_DOCUMENTS_DIR");
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", files);
            // XDG_DOCUMENTS_DIR points the copy at the folder above and is restored afterwards.
            try { DependencyService.Get<Social.Services.ISQLite>().GetDatabasePath("social.db", "2"); }
            finally { Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", documents); }
            // The result must match the packaged asset byte for byte, so no tail of the larger
            // file may remain.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Host.AssetsPath, "social.db")), File.ReadAllBytes(Path.Combine(files, "social.db")));
        }

        [Fact]
        public async Task BackAsksBeforeLeavingAndClosesTheAppOnYes()
        {
            await Launch();

            Host.PressBack();
            // Answering "Нет" leaves the app running; the 300 ms wait gives any close time to
            // happen.
            Assert.Equal("Уверены, что хотите выйти из приложения?", Answer("Нет"));
            await Task.Delay(300);
            Assert.False(fx.Phone.Closed.IsCompleted);

            Host.PressBack();
            Answer("Да");
            // WhenAny returns Closed only if the app closes within Wait; otherwise the screen
            // output is shown as the failure message.
            Assert.True(fx.Phone.Closed == await Task.WhenAny(fx.Phone.Closed, Task.Delay(Wait)), fx.Screen.ToString());
            Assert.Null(Host.CurrentActivity);
        }

        [Fact]
        public async Task BackClosesAnOpenSignInDialogFirst()
        {
            await Launch();
            var c = await Main(() => vars.mp.allConference[0]);
            await Main(async () =>
            {
                vars.mp.initauthdialog();
                // Opening and showing the dialog run on the main thread.
                await vars.mp.authdialog.show(c);
            });

            Host.PressBack();
            // Back must hide both the dialog and its shadow.
            await Until(() => !vars.mp.authdialog.IsVisible && !vars.mp.authdialog.Shadow.IsVisible);
            // Back did not ask to leave
            Assert.Throws<TimeoutException>(() => fx.Phone.NextAlert(TimeSpan.FromMilliseconds(500)));
        }

        [Fact]
        public async Task ScrollBarsOfEveryMyScrollViewStayHidden()
        {
            await Launch();
            var scroll = await Main(() => vars.mp.FindByName<MyScrollView>("menuscroll"));
            var renderer = await Main(() => Platform.GetRenderer(scroll));
            var native = Assert.IsType<ScrollViewExRenderer>(renderer);
            // Turns the scroll bar on by hand; the renderer must turn it off again on the next
            // property change.
            native.HorizontalScrollBarEnabled = true;

            // Changing Opacity triggers that property update.
            await Main(() => { scroll.Opacity = 0.9; });

            Assert.False(native.HorizontalScrollBarEnabled);
            Assert.False(native.VerticalScrollBarEnabled);
            // The renderer's first child must have its bar hidden as well.
            Assert.False(native.GetChildAt(0).HorizontalScrollBarEnabled);
        }
    }
}
