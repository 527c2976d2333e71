/*
 * Drives sign-in from an event card's button through the dialog's provider buttons, and checks
 * what lands in the UserInfo table, in vars.userinfo and in the drawer. One test starts a second
 * server whose data lacks an account and points the sign-in environment variable at it for the
 * duration.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Social.Models;
using Xamarin.Forms;
using Xunit;

namespace Social.Tests
{
    /// <summary>
    /// Sign-in through the dialog's buttons, the sign-in stand-in and the redirect interceptor.
    /// </summary>
    public class SignInTests : AppTest
    {
        public SignInTests(PhoneFixture fx) : base(fx) { }

        /// <summary>
        /// Starts each test signed out, in memory and on disk. CreateTable comes first so the table
        /// exists before it is emptied on a fresh database.
        /// </summary>
        async Task OpenDialog()
        {
            await Launch();
            vars.userinfo = null;
            App.database.CreateTable<UserInfo>();
            App.database.DeleteAll<UserInfo>();
            // Tab counts months from six months before now, so the current month is tab 6; this
            // taps the sign-up button of the first card in the chosen month.
            await Tap(await Main(() => (Grid)Card(Tab(2019, 3), 0).FindByName("signeventbut")));
            // Opacity above 0.6 means the shadow's fade-in is well under way before a provider is
            // tapped.
            await Until(() => vars.mp.authdialog != null && vars.mp.authdialog.IsVisible && vars.mp.authdialog.Shadow.Opacity > 0.6);
        }

        [Theory]
        [InlineData("google", 1, "Орлова", "Елена", "elena.orlova@example.org")]
        [InlineData("yandex", 2, "Волков", "Дмитрий", "d.volkov@example.org")]
        [InlineData("facebook", 3, "Лебедева", "Ольга", "olga.lebedeva@example.org")]
        public async Task TheProvidersButtonSignsItsAccountIn(string button, int provider, string family, string given, string email)
        {
            await OpenDialog();
            await Tap(await Main(() => vars.mp.authdialog.FindByName<Grid>(button)));

            // The app's follow-up question is answered with the button given, so only the sign-in
            // itself is checked.
            Assert.Equal("Желаете посетить мероприятие?", Answer("Отмена"));
            // Exactly one row is saved, and provider is the number paired with each button in the
            // data rows.
            var user = Assert.Single(App.database.Query<UserInfo>("SELECT * FROM userinfo"));
            Assert.Equal((family, given, email, provider), (user.family_name, user.given_name, user.email, user.provider));
            Assert.False(string.IsNullOrEmpty(user.accesstoken));
            await Until(() => !vars.mp.authdialog.IsVisible);

            // The header's first child opens the drawer, whose labels must show "family given" and
            // the email.
            await Tap(await Main(() => vars.mp.FindByName<Grid>("HeaderTopPanel").Children[0]));
            await Until(() => vars.drawermenu.FindByName<Label>("fio").Text == family + " " + given
                && vars.drawermenu.FindByName<Label>("email").Text == email);
            // Closes the drawer and clears the user so later tests start signed out.
            await Main(() => { vars.mdp.IsPresented = false; });
            vars.userinfo = null;
        }

        [Fact]
        public async Task ARefusedSignInGivesTheAuthenticationError()
        {
            // The copied data lacks this account, so the second server refuses that sign-in.
            var file = Path.GetTempFileName();
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            data["accounts"].AsObject().Remove("google");
            File.WriteAllText(file, data.ToJsonString());
            var refusing = global::Server.Program.Create(new[] { "--urls", "http://127.0.0.1:0", "--data", file });
            await refusing.StartAsync();
            Environment.SetEnvironmentVariable("SIGNIN_STANDIN_URL", refusing.Urls.First());
            try
            {
                await OpenDialog();
                await Tap(await Main(() => vars.mp.authdialog.FindByName<Grid>("google")));

                // The alert is answered here directly because its title is checked too, which
                // Answer does not return.
                var alert = fx.Phone.NextAlert(Wait);
                fx.Phone.Input("OK");
                Assert.Equal("Authentication Error", alert.Title);
                Assert.Contains("access_denied", alert.Message);
                Assert.Null(vars.userinfo);
                Assert.Empty(App.database.Query<UserInfo>("SELECT * FROM userinfo"));
            }
            finally
            {
                // Points sign-in back at the shared server before stopping this one, so later
                // tests do not use a stopped address.
                Environment.SetEnvironmentVariable("SIGNIN_STANDIN_URL", fx.ServerUrl);
                await refusing.StopAsync();
            }
        }
    }
}
