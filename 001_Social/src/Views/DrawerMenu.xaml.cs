/*
 * Fills a drawer page header with the signed-in user's name, avatar letter and email from the
 * shared vars.userinfo, or with a fixed signed-out label when it is null. The header is refreshed
 * each time the page appears and each time vars.mdp opens. The page stores itself in
 * vars.drawermenu and, while the drawer is open, turns swipe gestures on.
 */
namespace Social.Views
{
    using System.Collections.ObjectModel;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DrawerMenu : ContentPage
    {

      /// <summary>
      /// Exposes the XAML list under a lower-case name.
      /// </summary>
      public ListView drawerList
      {
        get { return DrawerList; }
      }

      public ObservableCollection<DrawerItem> menuList { get; set; }

      /// <summary>
      /// OnAppearing runs on every appearance, so this flag keeps the handler from being attached
      /// more than once.
      /// </summary>
      bool once = true;
      
        public DrawerMenu()
        {
            this.InitializeComponent();

            menuList = new ObservableCollection<DrawerItem>();

            // Items added to menuList later show up without setting ItemsSource again.
            DrawerList.ItemsSource = menuList;

            vars.drawermenu = this;
        }



        protected override void OnAppearing()
        {
          base.OnAppearing();

          if (vars.userinfo != null)
          {
            var nam = vars.userinfo.family_name + " " + vars.userinfo.given_name;
            // A null or empty family and given name still join to a single space, e.g. null + " "
            // + null gives " ", so that result is the test for a missing name.
            if (nam==" ")
            {
              nam = vars.userinfo.displayed_id;
            }


            fio.Text = nam;
            // Takes the first character of the displayed id as the avatar letter; an empty id
            // gives none.
            symbol.Text = string.IsNullOrEmpty(vars.userinfo.displayed_id) ? "" : vars.userinfo.displayed_id.Substring(0, 1);
            email.Text = vars.userinfo.email;
            avatarcircle.IsVisible = true;
            noauth.IsVisible = false;
          }
          else
          {
            fio.Text = "Вход не выполнен";
            symbol.Text = "";

            avatarcircle.IsVisible = true;
            noauth.IsVisible = true;
          }

          if (once)
          {
            once = false;
            // vars.mdp must already be set by the first appearance.
            vars.mdp.IsPresentedChanged += Mdp_IsPresentedChanged;
          }
        }

        private void Mdp_IsPresentedChanged(object sender, System.EventArgs e)
        {
          if (vars.mdp.IsPresented)
          {
            // Swallows errors so the gesture flag is still set.
            try
            {
              if (vars.userinfo != null)
              {
                var nam = vars.userinfo.family_name + " " + vars.userinfo.given_name;
                if (nam == " ")
                {
                  nam = vars.userinfo.displayed_id;
                }

                fio.Text = nam;
                symbol.Text = string.IsNullOrEmpty(vars.userinfo.displayed_id) ? "" : vars.userinfo.displayed_id.Substring(0, 1);
                email.Text = vars.userinfo.email;
                avatarcircle.IsVisible = true;
                noauth.IsVisible = false;
              }
              else
              {
                fio.Text = "Вход не выполнен";
                symbol.Text = "";

                avatarcircle.IsVisible = true;
                noauth.IsVisible = true;
              }
            }
            catch
            {

            }

            // Gestures are enabled only while the drawer is open and are turned off again when it
            // closes.
            vars.mdp.IsGestureEnabled = true;
          }
          else
          {
            vars.mdp.IsGestureEnabled = false;
          }
        }

        void OnMenuItemSelected(object sender, SelectedItemChangedEventArgs e) { }
    }
}
