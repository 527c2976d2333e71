/*
 * Starts the shared app by opening one SQLite file, whose path comes from the platform's ISQLite
 * service, through both a synchronous and an async connection held in static fields. It also
 * records the scaled screen width and shows MainPage inside a NavigationPage kept in vars.nav1.
 * The events drawer is pushed over it the first time MainPage appears.
 */
using System;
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
        /// <summary>
        /// Starts as "None", the same text NetworkStatus.GetConnectionType returns when no
        /// connection kind is present.
        /// </summary>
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

            var main = new MainPage();
            main.Appearing += OnMainPageAppearing;
            vars.nav1 = new NavigationPage(main);
            MainPage = vars.nav1;
        }

        async void OnMainPageAppearing(object sender, EventArgs e)
        {
            // MainPage has appeared and recorded the connection; the events page goes over it once.
            ((Page)sender).Appearing -= OnMainPageAppearing;
            await vars.nav1.PushAsync(new Drawer(new ConferenceMenu()));
        }
    }
}
