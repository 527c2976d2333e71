using Social.Services;
using Social.Views;
using SQLite;
using Xamarin.Forms;

namespace Social
{
    public class App : Application
    {
        public static SQLiteConnection database;
        public static SQLiteAsyncConnection databaseAsync;
        public static string connectType = "None";
        public static double ScreenWidth;
        // высота ячейки карты в month.xaml
        public static double MapTemplateHeight = 150;

        public App()
        {
            string path = DependencyService.Get<ISQLite>().GetDatabasePath("social.db", "1");
            database = new SQLiteConnection(path);
            databaseAsync = new SQLiteAsyncConnection(path);

            ScreenWidth = Device.Info.ScaledScreenSize.Width;

            vars.nav1 = new NavigationPage(new MainPage());
            MainPage = vars.nav1;
        }

        protected override async void OnStart()
        {
            // MainPage has appeared and recorded the connection; the events page goes over it.
            await vars.nav1.PushAsync(new Drawer(new ConferenceMenu()));
        }
    }
}
