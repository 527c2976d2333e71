/*
 * Builds a master-detail page with a DrawerMenu as master and the given page as detail, then
 * stores the instance in vars.mdp; DrawerItem carries a title, icon and factor.
 */
using Social.Persistence;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Social.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Drawer : MasterDetailPage
    {
        public Drawer(Page page)
        {
            Title = " ";
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            Master = new DrawerMenu();
            Detail = page;
            // Shows the menu beside the detail in landscape and as a flyout in portrait.
            MasterBehavior = MasterBehavior.SplitOnLandscape;
            // With swiping off and IsPresented false, the menu starts closed and opens only
            // through code.
            IsGestureEnabled = false;
            IsPresented = false;
            vars.mdp = this;
        }
    }

    public class DrawerItem
    {
        public string Title { get; set; }
        public string Icon { get; set; }
        public double Factor { get; set; }
    }
}
