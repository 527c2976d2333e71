/*
 * Works the events page (ConferenceMenu) through taps, scrolls and edits the way a user would, and
 * checks what appears on screen and in the cached tables. Each test awaits Launch, then reaches
 * the page and the app's other screens through the shared vars. Page values are read inside Main,
 * and changes that land later are awaited with Until. A month index from Tab serves both
 * listConference and the month tabs, which the tests expect to number 13. Tests that set
 * vars.userinfo set it back to null at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CarouselView.FormsPlugin.Abstractions;
using Social.Components;
using Social.Models;
using Social.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace Social.Tests
{
    /// <summary>
    /// The events page as a user works it, with the clock in spring 2019 (see the README).
    /// </summary>
    public class EventTests : AppTest
    {
        public EventTests(PhoneFixture fx) : base(fx) { }

        static ConferenceMenu mp => vars.mp;
        static T Named<T>(string name) => mp.FindByName<T>(name);
        /// <summary>
        /// Month tabs in monthsgrid's child order; the tests treat index i as the tab of
        /// listConference[i].
        /// </summary>
        static monthelem[] Tabs => Named<Grid>("monthsgrid").Children.OfType<monthelem>().ToArray();

        [Fact]
        public async Task EventsAreCachedAndFiledUnderTheirMonths()
        {
            await Launch();
            int feb = Tab(2019, 2), mar = Tab(2019, 3);

            // Launch is expected to leave four events in the cache: two in February and two in
            // March 2019, and none in other months.
            Assert.Equal(4, App.database.ExecuteScalar<int>("SELECT count(*) FROM allconference"));
            var counts = await Main(() => mp.listConference.Select(l => l.Count).ToArray());
            for (int i = 0; i < counts.Length; i++)
                Assert.Equal(i == feb || i == mar ? 2 : 0, counts[i]);
            var dots = await Main(() => Tabs.Select(t => t.Alert.IsVisible).ToArray());
            // A tab's Alert dot must show only for months that hold events.
            Assert.Equal(Enumerable.Range(0, 13).Select(i => i == feb || i == mar), dots);
            Assert.Equal(new[] { 1, 4 }, await Main(() => mp.listConference[mar].Select(c => c.Conference_id).ToArray()));

            // Two tabs before March is a month with no events, so the empty frame must show along
            // with its "list is empty" text.
            await Tap(await Main(() => Tabs[mar - 2]));
            await Until(() => mp.Carousel.Position == mar - 2 && Named<Frame>("fempty").IsVisible);
            Assert.Equal("Список пуст", await Main(() => Named<Label>("NoElements").Text));
        }

        [Fact]
        public async Task TheCacheIsReadBackIntoTheMonthsAndAFailedUpdateIsRetried()
        {
            await Launch();
            int mar = Tab(2019, 3);
            // timer1 is private, so it is read by reflection; the test fires it by hand further
            // down.
            var timer = await Main(() => Field<Timer>(mp, "timer1"));
            Assert.NotNull(timer);

            // A ninth event dated 20 March 2019 goes straight into the cache table.
            App.database.Execute("INSERT INTO allconference (conference_id, title, date_beg, lat, lon) VALUES (9, 'Cached evening', '20.03.2019', '0', '0')");
            await Main(async () =>
            {
                mp.allConference = new ObservableCollection<Conference>();
                // With allConference emptied, event 9 joining 1 and 4 in March shows that the
                // months were rebuilt from the table.
                await (Task)Call(mp, "UpdateConfMenuListOffline");
            });
            Assert.Equal(new[] { 1, 4, 9 }, await Main(() => mp.listConference[mar].Select(c => c.Conference_id).OrderBy(i => i).ToArray()));

            // the list counts as not updated: the timer tries again and the server's list replaces the cache
            await Main(() => typeof(ConferenceMenu).GetField("listupdated", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(mp, false));
            // Fires the timer once, immediately, and never again. Success means the table is back
            // to the server's four rows, so event 9 is gone and March holds two events again.
            timer.Change(0, Timeout.Infinite);
            await Until(() => App.database.ExecuteScalar<int>("SELECT count(*) FROM allconference") == 4
                && Field<bool>(mp, "listupdated") && mp.listConference[mar].Count == 2);
        }

        [Fact]
        public async Task DatesAreFiledByTheirYearAndMonthOnly()
        {
            await Launch();
            // The window spans 13 months. With the clock at 15 April 2019, first is 15 October
            // 2018 and last is 15 October 2019.
            var first = DateTime.Now.AddMonths(-6);
            var last = first.AddMonths(12);
            App.database.Execute("DELETE FROM allconference");
            // In that example only 1 October 2018 (index 0) and 31 October 2019 (index 12) fall
            // inside the window. 30 September 2018 and 1 November 2019 lie one day outside it. The
            // last date is not in the dd.MM.yyyy form, so the total must be 2.
            string[] dates =
            {
                new DateTime(first.Year, first.Month, 1).ToString("dd.MM.yyyy"),
                new DateTime(last.Year, last.Month, DateTime.DaysInMonth(last.Year, last.Month)).ToString("dd.MM.yyyy"),
                new DateTime(first.Year, first.Month, 1).AddDays(-1).ToString("dd.MM.yyyy"),
                new DateTime(last.Year, last.Month, 1).AddMonths(1).ToString("dd.MM.yyyy"),
                "2019-03-05",
            };
            foreach (var d in dates)
                App.database.Execute("INSERT INTO allconference (title, date_beg) VALUES ('x', ?)", d);

            await Main(async () =>
            {
                mp.allConference = new ObservableCollection<Conference>();
                await (Task)Call(mp, "UpdateConfMenuListOffline");
            });

            var counts = await Main(() => mp.listConference.Select(l => l.Count).ToArray());
            Assert.Equal(1, counts[0]);
            Assert.Equal(1, counts[12]);
            Assert.Equal(2, counts.Sum());
            // Empties the table again so these rows do not remain in the cache.
            App.database.Execute("DELETE FROM allconference");
        }

        [Fact]
        public async Task TappingATabOrSwipingMovesTheSelectorAndShowsThatMonth()
        {
            await Launch();
            int feb = Tab(2019, 2);

            await Tap(await Main(() => Tabs[feb]));
            // The selector moves 140 units per tab, so for February it sits at 140 × feb. The
            // chosen caption is fully opaque while its neighbour stays at 0.8, and February's two
            // events are listed.
            await Until(() => mp.Carousel.Position == feb && Field<BoxView>(mp, "sel").TranslationX == 140 * feb
                && Tabs[feb].caption.Opacity == 1 && Tabs[feb + 1].caption.Opacity == 0.8 && !Named<Frame>("fempty").IsVisible);
            Assert.Equal(2, await Main(() => ((IEnumerable<Conference>)vars.months[feb].monthConferenceList.ItemsSource).Count()));

            // Setting Position directly plays the part of a swipe; the selector and captions must
            // follow it just as they follow a tap.
            await Main(() => { mp.Carousel.Position = feb + 2; });
            await Until(() => Field<BoxView>(mp, "sel").TranslationX == 140 * (feb + 2)
                && Tabs[feb + 2].caption.Opacity == 1 && Tabs[feb].caption.Opacity == 0.8);

            // One step back lands on March, which has events, so the empty frame stays hidden.
            await Main(() => { mp.Carousel.Position = feb + 1; });
            await Until(() => Field<BoxView>(mp, "sel").TranslationX == 140 * (feb + 1)
                && Tabs[feb + 1].caption.Opacity == 1 && !Named<Frame>("fempty").IsVisible);
        }

        [Fact]
        public async Task TheHeaderFollowsTheScrollOfTheList()
        {
            await Launch();
            var header = await Main(() => Named<Grid>("Header"));
            // The visible month is the carousel child at its current position, a ScrollView.
            var page = await Main(() => (ScrollView)mp.Carousel.Children[mp.Carousel.Position]);
            Func<double> buttons = () => Named<Grid>("HeaderTopPanel").Children.Max(v => v.Opacity);

            // Scrolled without animation. At 20 the header moves up by the same 20 and the top
            // buttons are at half opacity.
            await Main(() => page.ScrollToAsync(0, 20, false));
            await Until(() => header.TranslationY == -20 && Math.Abs(buttons() - 0.5) < 0.01);

            // At 200 the header stops at -80 and the buttons are fully faded, so the header's
            // movement is capped.
            await Main(() => page.ScrollToAsync(0, 200, false));
            await Until(() => header.TranslationY == -80 && buttons() == 0);

            await Main(() => page.ScrollToAsync(0, 0, false));
            await Until(() => header.TranslationY == 0 && buttons() == 1);
        }

        [Fact]
        public async Task SearchFiltersAllEventsByTitleAndClosingRestoresTheMonth()
        {
            await Launch();
            int mar = Tab(2019, 3);
            var button = await Main(() => Named<Image>("searchbut"));

            await Tap(button);
            await Until(() => mp.Sentry.IsVisible && button.IsEnabled);
            // Case is ignored, since "petersburg" still finds 2. An unknown title finds none and
            // empty text finds all four. The found events are expected in March's list.
            foreach (var (text, found) in new[] { ("Moscow", 2), ("petersburg", 2), ("Paris", 0), ("", 4) })
            {
                await Main(() => { mp.Sentry.Text = text; });
                await Until(() => Named<Label>("foundcnt").Text == "НАЙДЕНО: " + found && mp.listConference[mar].Count == found);
            }

            await Tap(button);
            // Closing the search must bring the title back and return March to events 1 and 4
            // only.
            await Until(() => !mp.Sentry.IsVisible && Named<MyLabel>("title1").IsVisible && button.IsEnabled);
            Assert.Equal(new[] { 1, 4 }, await Main(() => mp.listConference[mar].Select(c => c.Conference_id).ToArray()));
        }

        [Fact]
        public async Task TheExpandButtonGrowsTheCardShowsItsMapAndCollapsesIt()
        {
            await Launch();
            int mar = Tab(2019, 3);
            var card = await Main(() => Card(mar, 0));
            var c = await Main(() => (Conference)card.BindingContext);
            var expand = await Main(() => card.Children.OfType<Image>().Last());
            // Allows 18 units for each whole 40 characters of overview, using integer division. An
            // overview of 100 characters gives 100 / 40 = 2, so 36 units, and h = 330 + 36 − 140 =
            // 226.
            int h = 330 + c.Overview.Length / 40 * 18 - 140;

            await Tap(expand);
            await Until(() => c.Expanded && card.RowDefinitions[9].Height.Value == h && c.ConfMap.Opacity == 1 && expand.RotationX == 180);
            // Continuing that example: Label_h is 36, Box_h is 26, Expand_h is 226 and Grid_offset
            // is 226 − 270 = −44.
            Assert.Equal(c.Overview.Length / 40 * 18, c.Label_h);
            Assert.Equal(c.Label_h - 10, c.Box_h);
            Assert.Equal(h, c.Expand_h);
            Assert.Equal(h - 270, c.Grid_offset);
            var map = await Main(() => (Xamarin.Forms.Maps.Map)((Grid)c.ConfMap).Children[0]);
            var pin = Assert.Single(map.Pins);
            Assert.Equal(c.Adress, pin.Label);
            Assert.Equal(55.7386906, pin.Position.Latitude, 6);
            Assert.Equal(37.6031835, map.VisibleRegion.Center.Longitude, 6);
            // The visible radius is 0.02 miles in metres: 0.02 × 1609.344 ≈ 32.19.
            Assert.Equal(0.02 * 1609.344, map.VisibleRegion.Radius.Meters, 0);

            await Tap(expand);
            // Collapsing sets row 9 back to 0 and the arrow back to 0 degrees, and the button must
            // be usable again.
            await Until(() => !c.Expanded && card.RowDefinitions[9].Height.Value == 0 && expand.IsEnabled && expand.RotationX == 0);
        }

        [Fact]
        public async Task ProgramParticipantsAndContactsGiveTapFeedbackAndStayUsable()
        {
            await Launch();
            var card = await Main(() => Card(Tab(2019, 3), 0));
            foreach (var name in new[] { "programImage", "usersImage", "contactsImage" })
            {
                var img = await Main(() => (Image)card.FindByName(name));
                // Taps go to the ContentView that shares the image's Grid column.
                var button = await Main(() => ((Grid)img.Parent).Children.OfType<ContentView>().Single(v => Grid.GetColumn(v) == Grid.GetColumn(img)));
                double brightest = 0;
                // Records the highest opacity reached during the feedback animation, which must
                // end back at 0.
                img.PropertyChanged += (s, e) => { if (e.PropertyName == "Opacity") brightest = Math.Max(brightest, img.Opacity); };
                // Tapped twice to show that the image is enabled again and the feedback repeats.
                for (int tap = 0; tap < 2; tap++)
                {
                    brightest = 0;
                    await Tap(button);
                    // Right after the tap the image must be disabled until its animation has run.
                    Assert.False(await Main(() => img.IsEnabled));
                    await Until(() => img.IsEnabled && img.Opacity == 0 && img.Scale == 1);
                    Assert.True(brightest > 0.4);
                }
            }
        }

        [Fact]
        public async Task RegistrationAsksTheSignedInUserAndOpensSignInOtherwise()
        {
            await Launch();
            var card = await Main(() => Card(Tab(2019, 3), 0));
            var button = await Main(() => (Grid)card.FindByName("signeventbut"));

            // Signed out: the tap must open the sign-in dialog with its shadow instead of asking
            // the question.
            vars.userinfo = null;
            await Tap(button);
            await Until(() => mp.authdialog != null && mp.authdialog.IsVisible && mp.authdialog.Shadow.IsVisible);
            await Main(() => mp.authdialog.hide());

            vars.userinfo = new UserInfo { email = "anna@example.org", displayed_id = "Анна" };
            await Tap(button);
            // The question is answered "Yes". The button must then show the participating text and
            // accept.png.
            Assert.Equal("Желаете посетить мероприятие?", Answer("Да"));
            await Until(() => button.Children.OfType<Label>().Any(l => l.Text == "Вы участвуете")
                && button.Children.OfType<Image>().Any(i => ((FileImageSource)i.Source).File == "accept.png"));
            // The tapped button must be remembered in vars.cureventbutton.
            Assert.Same(button, vars.cureventbutton);
            vars.userinfo = null;
        }

        [Fact]
        public async Task ANewAccountIsCheckedSavedAndAskedAboutTheRegistration()
        {
            await Launch();
            var c = await Main(() => mp.listConference[Tab(2019, 3)][0]);
            vars.userinfo = null;
            await Main(async () => { mp.initauthdialog(); await mp.authdialog.show(c); });
            var d = mp.authdialog;
            Entry name = await Main(() => d.FindByName<Entry>("uname")), mail = await Main(() => d.FindByName<Entry>("uemail")),
                pass = await Main(() => d.FindByName<Entry>("upass"));
            var create = await Main(() => d.FindByName<Grid>("social"));

            // Each bad input must raise its own alert, clear only the field at fault and keep the
            // dialog open. The cases are a one-letter name, an email without @, the email a@b, and
            // a two-letter password.
            foreach (var (n, m, p, alert, cleared) in new[]
            {
                ("А", "anna@example.org", "secret", "Пожалуйста, введите ваше имя", name),
                ("Анна", "anna.example.org", "secret", "Пожалуйста, введите ваш Email", mail),
                ("Анна", "a@b", "secret", "Пожалуйста, введите ваш Email", mail),
                ("Анна", "anna@example.org", "pw", "Пожалуйста, придумайте пароль", pass),
            })
            {
                await Main(() => { name.Text = n; mail.Text = m; pass.Text = p; });
                await Tap(create);
                Assert.Equal(alert, Answer("Ok"));
                Assert.Equal("", await Main(() => cleared.Text));
                Assert.True(await Main(() => d.IsVisible));
            }

            await Main(() => { name.Text = "Анна"; mail.Text = "anna@example.org"; pass.Text = "secret"; });
            await Tap(create);
            // With valid input, the registration question is answered "Cancel". The dialog still
            // closes, and one account is saved with provider 4.
            Assert.Equal("Желаете посетить мероприятие?", Answer("Отмена"));
            await Until(() => !d.IsVisible);
            var saved = App.database.Query<UserInfo>("SELECT * FROM userinfo");
            Assert.Equal("anna@example.org", Assert.Single(saved).email);
            Assert.Equal("Анна", saved[0].displayed_id);
            Assert.Equal(4, saved[0].provider);
            vars.userinfo = null;
        }

        [Fact]
        public async Task TheMainButtonOpensTheSideMenuWithTheUser()
        {
            // Set before Launch so the side menu shows this user from the start. With displayed_id
            // empty, the menu shows the family name, then the given name.
            vars.userinfo = new UserInfo { family_name = "Орлова", given_name = "Елена", displayed_id = "", email = "elena@example.org" };
            await Launch();
            Assert.Equal(("Орлова Елена", "elena@example.org"), await Main(() => (vars.drawermenu.FindByName<Label>("fio").Text, vars.drawermenu.FindByName<Label>("email").Text)));
            var main = await Main(() => Named<Grid>("HeaderTopPanel").Children[0]);
            vars.userinfo = null;
            // Signed out before the tap, so opening the menu must refresh it to the signed-out
            // text.
            await Tap(main);
            await Until(() => vars.mdp.IsPresented && vars.drawermenu.FindByName<Label>("fio").Text == "Вход не выполнен");

            await Main(() => { vars.mdp.IsPresented = false; });
            vars.userinfo = new UserInfo { family_name = "Орлова", given_name = "Елена", displayed_id = "Елена Google", email = "elena@example.org" };
            await Tap(main);
            // displayed_id is not empty here, yet the name still comes from the family and given
            // names. symbol must hold the first letter of the given name.
            await Until(() => vars.mdp.IsPresented && vars.drawermenu.FindByName<Label>("fio").Text == "Орлова Елена"
                && vars.drawermenu.FindByName<Label>("symbol").Text == "Е" && vars.drawermenu.FindByName<Label>("email").Text == "elena@example.org");
            await Main(() => { vars.mdp.IsPresented = false; });
            vars.userinfo = null;
        }
    }
}
