using Social.Models;
using Social.Views;
using Xamarin.Forms;

namespace Social
{
    /// <summary>
    /// Shared state of the app: the pages, the current user and the settings of the build.
    /// </summary>
    public static class vars
    {
        public static builds build = builds.test_ver;
        public static buildsettings cursettings = getsettings(build);

        public static Grid cureventbutton;
        public static DrawerMenu drawermenu;
        public static MainPage mainp;
        public static MasterDetailPage mdp;
        public static month[] months;
        public static ConferenceMenu mp;
        public static NavigationPage nav1;

        public static bool iphoneX = false;
        public static double iphoneXtopMargin = 0;
        public static Color iphoneXtopcolor = Color.FromHex("#44639E");

        // 1 - включено энергосбережение
        public static int powerstate;
        public static int provider;
        public static bool servicedown;
        public static UserInfo userinfo;

        /// <summary>
        /// Only the test build has a server here: the stand-in on this machine (stubs/Server).
        /// </summary>
        static buildsettings getsettings(builds b)
        {
            var s = new buildsettings();
            if (b == builds.test_ver)
            {
                s.nodeUrl = "http://localhost:5080";
                s.ImageUrl = "http://localhost:5080/photo/";
            }
            return s;
        }
    }
}
