using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Social.Tests
{
    /// <summary>
    /// The stand-in phone with the app installed, and the server stand-in on a free loopback port.
    /// </summary>
    public sealed class PhoneFixture : IDisposable
    {
        public readonly Phone.Phone Phone;
        public readonly WebApplication Server;
        public readonly string ServerUrl;
        public readonly StringWriter Screen = new StringWriter();

        public PhoneFixture()
        {
            Server = global::Server.Program.Create(new[] { "--urls", "http://127.0.0.1:0" });
            Server.StartAsync().GetAwaiter().GetResult();
            ServerUrl = Server.Urls.First();
            Environment.SetEnvironmentVariable("SIGNIN_STANDIN_URL", ServerUrl);
            vars.cursettings.nodeUrl = ServerUrl;
            vars.cursettings.ImageUrl = ServerUrl + "/photo/";
            var files = Path.Combine(Path.GetTempPath(), "social-tests-" + Guid.NewGuid().ToString("N"));
            Phone = new Phone.Phone(TextWriter.Synchronized(Screen), files);
        }

        public void Dispose()
        {
            Server.StopAsync().GetAwaiter().GetResult();
        }
    }

    [CollectionDefinition("phone")]
    public class PhoneCollection : ICollectionFixture<PhoneFixture>
    {
    }

    /// <summary>
    /// Runs the app as the phone starts it and drives it as a user's touch would.
    /// </summary>
    [Collection("phone")]
    public abstract class AppTest
    {
        protected readonly PhoneFixture fx;
        protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        protected AppTest(PhoneFixture fx)
        {
            this.fx = fx;
        }

        protected static Task<T> Main<T>(Func<T> f) => global::Phone.Phone.OnMain(f);
        protected static Task Main(Func<Task> f) => global::Phone.Phone.OnMain(f);
        protected static Task Main(Action f) => global::Phone.Phone.OnMain(() => { f(); return true; });

        /// <summary>
        /// Starts the app anew and waits until its events page has filled its months.
        /// </summary>
        protected async Task Launch()
        {
            var before = await Main(() => vars.mp);
            fx.Phone.Launch();
            await Until(() => vars.mp != null && vars.mp != before && vars.nav1.CurrentPage == vars.mdp
                && vars.mp.listConference.All(l => l != null) && !vars.mp.FindByName<Image>("Loading").IsVisible);
        }

        protected static async Task Until(Func<bool> condition)
        {
            var end = DateTime.UtcNow + Wait;
            while (!await Main(() => { try { return condition(); } catch (Exception) { return false; } }))
            {
                if (DateTime.UtcNow > end) throw new TimeoutException("the app did not get there");
                await Task.Delay(50);
            }
        }

        /// <summary>
        /// Taps a view: the first tap recognizer on it or inside it.
        /// </summary>
        protected static Task Tap(View view) => Main(() =>
        {
            var target = new[] { view }.Concat(view.Descendants().OfType<View>())
                .First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
            foreach (var r in target.GestureRecognizers.OfType<TapGestureRecognizer>()) r.SendTapped(target);
        });

        /// <summary>
        /// The tab of a month: tabs run from six months before today.
        /// </summary>
        protected static int Tab(int year, int month)
        {
            var first = DateTime.Now.AddMonths(-6);
            return (year - first.Year) * 12 + month - first.Month;
        }

        /// <summary>
        /// The grid of an event's card in a month's list.
        /// </summary>
        protected static Grid Card(int tab, int row)
        {
            var list = vars.months[tab].monthConferenceList;
            var cell = (ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[row];
            return (Grid)((StackLayout)cell.View).Children[0];
        }

        protected static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        protected static object Call(object o, string name, params object[] args) =>
            o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(o, args);

        /// <summary>
        /// Answers the next alert with one of its buttons and gives its message.
        /// </summary>
        protected string Answer(string button)
        {
            var a = fx.Phone.NextAlert(Wait);
            fx.Phone.Input(button);
            return a.Message;
        }
    }
}
