/*
 * Shows conferences in a swipeable carousel with one scrollable list page per month, covering the
 * thirteen months from six months before the current one to six months after. A tappable month
 * strip with a sliding underline selector sits above the pages. Conferences come first from the
 * local SQLite cache and then from the network service, and are sorted into per-month collections
 * by parsing their start dates. Scrolling a month list collapses the header. Search mode filters
 * every conference by title into the current page. The sliding flag is shared by the scroll and
 * carousel handlers: setmenu sets it before a programmatic position change so the other handlers
 * skip that change, and Handle_PositionSelected clears it again.
 */
using CarouselView.FormsPlugin.Abstractions;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Social.Components;
using Social.Helpers;
using Social.Models;
using Social.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static CarouselView.FormsPlugin.Abstractions.CarouselViewControl;

namespace Social.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConferenceMenu : ContentPage
    {
        /// <summary>
        /// ScrollY of the active month page at the previous scroll event, used to compute the
        /// per-event scroll delta that moves the header.
        /// </summary>
        private double lastscroll;
        private ObservableCollection<MyScrollView> menuitems = null;
        /// <summary>
        /// dir is the swipe direction last seen by Handle_Scrolled (true for Right) and is read by
        /// carousel_PropertyChanging. While search is true, setmenu refuses to run and the current
        /// page shows filtered results.
        /// </summary>
        private bool dir = false; private bool search = false;

        /// <summary>
        /// Retry timer started by the first UpdateConfMenuList call and stopped by loadFinish.
        /// </summary>
        private Timer timer1;
        private Timer timer2;
        private volatile bool listupdated;
        private volatile bool searchlistupdated;
        private uint loadt;
        /// <summary>
        /// Reentry guard so only one headermoveout animation runs at a time.
        /// </summary>
        private volatile bool headermoving;
        private tabbedheader th;
        private const int monthscount = 13;
        /// <summary>
        /// Starts true so the scroll and carousel handlers ignore events until OnAppearing clears
        /// it; it is also used as a busy flag by OnScrolled and setmenu.
        /// </summary>
        private bool sliding = true;
        /// <summary>
        /// Furthest the header may move up, in units, when the list is scrolled; it also sets the
        /// fade range of the header top panel.
        /// </summary>
        private double HeaderMinHeight = 80;
        private int mw = 140; //ширина элемента карусели в меню
        private bool once = true;

        /// <summary>
        /// One collection per month page, indexed like vars.months, th.mymonths and the carousel
        /// position; the collections are rebuilt on every refresh.
        /// </summary>
        public ObservableCollection<Conference>[] listConference = new ObservableCollection<Conference>[monthscount];
        /// <summary>
        /// Every known conference, from the cache or the service; search filters this whole set,
        /// not just one month.
        /// </summary>
        public ObservableCollection<Conference> allConference = new ObservableCollection<Conference>();
        /// <summary>
        /// Copy of the current month's list taken when search starts, so that searchoff can restore
        /// the page after the filter has overwritten it.
        /// </summary>
        public ObservableCollection<Conference> tmpConference = new ObservableCollection<Conference>();
        public CarouselView.FormsPlugin.Abstractions.CarouselViewControl Carousel
        {
            get { return this.carousel; }
        }
        public MyEntry Sentry
        {
            get { return this.sentry; }
        }
        public authdialog authdialog;

        /// <summary>
        /// Builds the carousel pages and the month strip once and returns at once on later calls.
        /// Each of the monthscount pages gets a MyScrollView wrapping a new month's content, and
        /// each strip column gets a monthelem whose caption, tap image and alert icon are stored in
        /// th at the same index. With monthscount 13 and a start six months back, index 6 is the
        /// current month, and that is where the carousel is placed.
        /// </summary>
        public void createmenu()
        {
            if (menuitems != null) return;
            menuitems = new ObservableCollection<MyScrollView>();

            vars.months = new month[monthscount];
            th.mymonths = new DateTime[vars.months.Length];
            th.menu = new Image[vars.months.Length];
            th.alert = new Image[vars.months.Length];
            th.cap = new MyLabel[vars.months.Length];

            for (int i = 0; i < vars.months.Length; i++) //заполнение пустыми 
            {
                MyScrollView item = new MyScrollView();
                vars.months[i] = new month();
                item.Content = vars.months[i].Content;
                // Removing the handler before adding it ensures OnScrolled is attached exactly
                // once to each page.
                item.Scrolled -= OnScrolled;
                item.Scrolled += OnScrolled;
                if (i == 0) item.Opacity = 1;
                menuitems.Add(item);
            }

            // The strip is one fixed-width column per month: 140 × 13 = 1820 units wide, which is
            // wider than the screen, so menuscroll scrolls it.
            monthsgrid.WidthRequest = mw * vars.months.Length;
            for (int i = 0; i < vars.months.Length; i++)
            {
                monthsgrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(mw, GridUnitType.Absolute) });
            }

            // Sets the culture of the current thread, so the month captions below are formatted
            // with Russian month names, and so is any later culture-sensitive formatting on this
            // thread.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            DateTime curdatetime = DateTime.Now;
            curdatetime = curdatetime.AddMonths(-6);
            for (int i = 0; i < vars.months.Length; i++)
            {
                monthelem me = new monthelem(onMenu);

                monthsgrid.Children.Add(me, i, 0);
                Grid.SetRowSpan(me, 2);

                // Caption is the month name and year in upper case, followed by a lowercase
                // suffix.
                me.caption.Text = curdatetime.ToString("MMMM yyyy").ToUpper() + "г";
                // th.mymonths[i] keeps a date in month i, and only its Month and Year are later
                // compared with parsed conference dates.
                th.mymonths[i] = curdatetime;
                th.cap[i] = me.caption;
                th.menu[i] = me.Menu;
                th.alert[i] = me.Alert;
                curdatetime = curdatetime.AddMonths(1);
            }

            // The underline selector sits in row 1 of column 0 and is then moved with TranslationX
            // in multiples of mw, never by changing its grid column.
            if (sel == null)
            {
                this.sel = new BoxView();
                sel.Margin = new Thickness(0, 0, 0, 0);
                sel.InputTransparent = true;
                sel.HeightRequest = 2;
                sel.WidthRequest = mw;
                sel.Color = Color.White;
                sel.VerticalOptions = LayoutOptions.End;
                sel.HorizontalOptions = LayoutOptions.Center;
                monthsgrid.Children.Add(sel, 0, 1);
            }

            // Batching the ItemsSource and Position changes means the carousel is updated once,
            // already positioned on the current month.
            carousel.BatchBegin();
            carousel.ItemsSource = menuitems;
            carousel.Position = 6;
            carousel.BatchCommit();
        }
        BoxView sel = null;
        /// <summary>
        /// Registers the page as vars.mp, so other code such as initauthdialog and
        /// OnBackButtonPressed reaches it through that global.
        /// </summary>
        public ConferenceMenu()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            vars.mp = this;

            if (Device.RuntimePlatform == "Android")
            {
                DependencyService.Get<IStatusBar>().HideStatusBar();
            }

            double titlefactor = 1.0;
            if (Device.RuntimePlatform == "Android") titlefactor = 1.0;
            if (Device.RuntimePlatform == "iOS") titlefactor = 1.0;
            // titlefactor ends up 1.0 on every platform, and it is wrapped as the page's binding
            // context.
            BindingContext = new TitleBinding<double>(titlefactor);

            InitializeComponent();

            if (Device.RuntimePlatform == "Android")
            {
                title1.Margin = new Thickness(0, 20, 0, 0);
            }
            if (Device.RuntimePlatform == "iOS")
            {
                title1.Margin = new Thickness(-16, 22, 0, 0);
            }

            // Menu construction and the first data load are posted to the main thread, so they run
            // after the constructor returns. setmenu then reads menuscroll.Width, which is only
            // meaningful after layout; the 200 ms delay comes before that read. The first load's
            // result seeds listupdated, which ontimer1 checks.
            Device.BeginInvokeOnMainThread(async () =>
            {
                createmenu();
                await Task.Delay(200);
                await setmenu(carousel.Position, false, true);
                listupdated = await UpdateConfMenuList();
            });
        }

        /// <summary>
        /// Creates the auth dialog lazily, on the first call only, and overlays it on the page grid
        /// across three rows. Any failure is swallowed, leaving authdialog null or half added.
        /// </summary>
        public void initauthdialog()
        {
            try
            {
                if (vars.mp.authdialog == null)
                {
                    vars.mp.authdialog = new authdialog();
                    pageGrid.Children.Add(vars.mp.authdialog, 0, 0);
                    Grid.SetRowSpan(vars.mp.authdialog, 3);
                }
            }
            catch { }
        }
    
        /// <summary>
        /// Tap handler for a month in the strip. The image is disabled to block repeated taps. The
        /// tapped image is matched by reference against th.menu to find its index. setmenu is not
        /// awaited, so the image is enabled again as soon as setmenu reaches its first await.
        /// </summary>
        private void onMenu(object param)
        {
            Image img = (Image)param;
            if (!img.IsEnabled) return;
            img.IsEnabled = false;

            for (int i = 0; i < th.menu.Length; i++)
            {
                if (th.menu[i] == img) { setmenu(i, false, true); break; }
            }
            img.IsEnabled = true;
        }

        /// <summary>
        /// Brings the header back to fully shown: every child of HeaderTopPanel fades to opacity 1,
        /// and Header slides to TranslationY 0, all over 200 ms. Returns false without doing
        /// anything if a previous call is still running.
        /// </summary>
        private async Task<bool> headermoveout()
        {
            if (headermoving) return false;
            headermoving = true;

            Task[] tasks = new Task[this.HeaderTopPanel.Children.Count + 1];

            int i = 0;
            foreach (Xamarin.Forms.View v in this.HeaderTopPanel.Children)
            {
                tasks[i] = v.FadeTo(1, 200);
                i++;
            }
            tasks[tasks.Length - 1] = this.Header.TranslateTo(this.Header.TranslationX, 0, 200);
            // vars.powerstate 1 means the animations are not awaited; the final values are then
            // set directly on the next lines, so the end state is the same either way.
            if (vars.powerstate != 1) await Task.WhenAll(tasks);
            foreach (Xamarin.Forms.View v in this.HeaderTopPanel.Children) v.Opacity = 1;
            this.Header.TranslationY = 0;

            headermoving = false;
            return true;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Clearing sliding here is what lets OnScrolled, carousel_PropertyChanging and
            // Handle_Scrolled start reacting once the page is visible.
            sliding = false;

            try
            {
                vars.drawermenu.drawerList.SelectedItem = null;
            }
            catch { }

            if (vars.userinfo != null)
            {
                try
                {
                    string t = vars.userinfo.family_name + " " + vars.userinfo.given_name;
                    if (t == " ") t = vars.userinfo.displayed_id;
                    t += " " + vars.userinfo.email;
                }
                catch { }
            }
        }

        /// <summary>
        /// Retry tick. Each tick first stops the timer, so ticks never overlap, and re-arms it only
        /// if the list is still not updated. If another page is on top of the navigation stack, it
        /// returns with the timer left stopped.
        /// </summary>
        private void ontimer1(object state)
        {
            timer1.Change(Timeout.Infinite, Timeout.Infinite);

            if (vars.nav1.CurrentPage != vars.mdp) return;

            TimerState s = (TimerState)state;
            s.counter++;

            if (!listupdated)
            {
                // The refresh runs later on the main thread, so the check on the next line still
                // sees the old listupdated value. This usually re-arms the timer once more before
                // the result arrives.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    listupdated = await UpdateConfMenuList();
                });
            }
            if (!listupdated) timer1.Change(300, 1000);
        }

        /// <summary>
        /// Spinner animation lasting roughly 1.5 s. It returns immediately in power-save mode, and
        /// it swallows exceptions. Because UpdateConfMenuList and UpdateSearchConfList return early
        /// while Loading is visible, the spinner also acts as a busy flag.
        /// </summary>
        private async Task<bool> loading()
        {
            if (vars.powerstate == 1) return true;
            try
            {
                Loading.Opacity = 0;
                Loading.IsVisible = true;
                loadt = 1000;

                await Task.Delay(100);
                await Loading.FadeTo(0.5, 200);
                // loadt is read when this call starts. Normally it rotates to 1000/2 + 1 = 501
                // degrees over 1000 ms. If loadFinish has already set loadt to 100 during the
                // delay or fade, it rotates to 51 degrees over 100 ms instead.
                await Loading.RotateTo(loadt / 2 + 1, loadt);
                await Loading.FadeTo(0, 200);
                await Loading.RotateTo(0, 1);
                Loading.IsVisible = false;
            }
            catch { }
            return true;
        }

        /// <summary>
        /// Marks loading finished: later spinner rotations become short, and the retry timer is
        /// stopped if it exists.
        /// </summary>
        private void loadFinish()
        {
            loadt = 100;
            if (timer1 != null) timer1.Change(Timeout.Infinite, Timeout.Infinite);
        }
        /// <summary>
        /// Asks whether the user wants to attend, and on yes replaces the contents of
        /// vars.cureventbutton with a confirmation label and an accept icon.
        /// </summary>
        public async Task performsign()
        {
                bool answer = await DisplayAlert("", "Желаете посетить мероприятие?", "Да", "Отмена");
                if (answer == true)
                {
                    try
                    {
                        vars.cureventbutton.Children.Clear();

                        Label lbl = new Label();
                        lbl.Text = "Вы участвуете";
                        lbl.HorizontalOptions = LayoutOptions.Start;
                        lbl.VerticalOptions = LayoutOptions.Center;
                        // Label and image share cell 0,0. The label's left margin of 80 keeps its
                        // text to the right of the 40-high icon, which starts at margin 20.
                        lbl.Margin = new Thickness(80, 0, 10, 0);
                        lbl.TextColor = Color.FromHex("#333333");
                        vars.cureventbutton.Children.Add(lbl, 0, 0);

                        Image img = new Image();
                        img.Source = new FileImageSource { File = "accept.png" };
                        img.Aspect = Aspect.AspectFit;
                        img.HeightRequest = 40;
                        img.HorizontalOptions = LayoutOptions.Start;
                        img.VerticalOptions = LayoutOptions.Center;
                        img.Margin = new Thickness(20, 0, 0, 0);
                        vars.cureventbutton.Children.Add(img, 0, 0);
                    }
                    catch { }
                }
        }

        /// <summary>
        /// Loads conferences from the local allconference table, creating the table if absent, and
        /// redistributes them into the month pages. The rebuild happens only when the row count
        /// differs from the in-memory count, so a cache with the same number of rows is not re-read
        /// into the lists. No rows leaves everything untouched.
        /// </summary>
        private async Task UpdateConfMenuListOffline()
        {
            App.database.CreateTable<AllConference>();
            var query = string.Format("SELECT * FROM allconference");
            List<AllConference> cs = await App.databaseAsync.QueryAsync<AllConference>(query);

            if (cs == null) return;
            if (cs.Count == 0) return;

            if ((allConference == null) || (cs.Count != allConference.Count))
            {
                allConference = new ObservableCollection<Conference>();
                foreach (var v in cs)
                {
                    Conference c = new Conference();
                    c.Title = v.title;
                    c.Conference_id = v.conference_id;
                    c.Date_beg = v.date_beg;
                    c.Time_beg = v.time_beg;
                    c.Adress = v.adress;
                    c.Lat = v.lat;
                    c.Lon = v.lon;
                    c.Overview = v.overview;
                    allConference.Add(c);
                }

                // Bucketing step shared with UpdateConfMenuList. All month lists are batched, the
                // buckets are recreated, and each conference goes to the page whose month and year
                // match its dd.MM.yyyy start date. A date that fails to parse is silently skipped,
                // and a date outside the 13-month window appears on no page.
                foreach (month v in vars.months) v.monthConferenceList.BatchBegin();
                for (int i = 0; i < listConference.Length; i++)
                {
                    listConference[i] = new ObservableCollection<Conference>();
                }
                List<int> opens = new List<int>();
                foreach (Conference v in allConference)
                {
                    try
                    {
                        DateTime d = DateTime.ParseExact(v.Date_beg, "dd.MM.yyyy", CultureInfo.GetCultureInfo("ru-RU"));
                        for (int i = 0; i < vars.months.Length; i++)
                        {
                            if (d.Month == th.mymonths[i].Month
                                && d.Year == th.mymonths[i].Year)
                            {
                                listConference[i].Add(v);
                                // opens collects, without duplicates, the page indices that
                                // received at least one conference; only those months show their
                                // alert icon in the strip.
                                if (opens.IndexOf(i) == -1) opens.Add(i);
                            }
                        }

                    }
                    catch { }
                }
                try
                {
                    foreach (Xamarin.Forms.Image I in th.alert) I.IsVisible = false;
                    foreach (int x in opens) th.alert[x].IsVisible = true;
                }
                catch { }

                for (int i = 0; i < vars.months.Length; i++)
                {
                    vars.months[i].monthConferenceList.ItemsSource = listConference[i];
                    vars.months[i].monthConferenceList.BatchCommit();
                }
                // For the visible page, an empty list shows the fempty placeholder and makes the
                // page ignore input; a non-empty list hides the placeholder and restores input.
                if (listConference[carousel.Position].Count == 0)
                {
                    fempty.IsVisible = true;
                    if ((carousel.Position < menuitems.Count) && (menuitems[carousel.Position] != null)) menuitems[carousel.Position].InputTransparent = true;
                }
                else
                {
                    fempty.IsVisible = false;
                    if ((carousel.Position < menuitems.Count) && (menuitems[carousel.Position] != null)) menuitems[carousel.Position].InputTransparent = false;
                }
            }
        }
        /// <summary>
        /// Full refresh. It shows cached data first, then asks the service, and then re-buckets
        /// allConference into the month pages. It returns true only when the service reply's
        /// message is exactly the empty string, and only then stops the retry timer. A failed reply
        /// keeps the cached allConference and sets vars.servicedown. It bails out with false while
        /// the spinner is visible or before createmenu has filled vars.months.
        /// </summary>
        private async Task<bool> UpdateConfMenuList()
        {
            if (Loading.IsVisible) return false;
            for (int i = 0; i < vars.months.Length; i++)
            {
                if (vars.months[i] == null) return false;
            }
            bool res = false;

            await UpdateConfMenuListOffline();
            // Only the first call creates timer1: first tick after 300 ms, then every 1000 ms
            // until a call returns true.
            if (once)
            {
                once = false;
                // пока список не обновлен, повторяем попытку
                timer1 = new Timer(ontimer1, new TimerState(), 300, 1000);
            }

            ConferenceData d = new ConferenceData();
            // The spinner is started only when a connection type is known, the service is not
            // already marked down, and power-save is off. It is posted to the main thread and not
            // awaited, so it runs alongside the request.
            if ((App.connectType != "None") && (vars.servicedown == false) && (vars.powerstate != 1))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await loading();
                });
            }
            d = await ReceptionData.Instance.ReceptionConference("", "");
            // Any non-empty message is treated as a service failure. A null message takes the else
            // branch, but then fails the exact "" test further down, so res stays false and the
            // timer keeps retrying.
            if (!String.IsNullOrEmpty(d.message)) vars.servicedown = true;
            else
            {
                vars.servicedown = false;
                    if ((d.listConference != null) && (d.listConference.Count > 0))
                    {
                        // Only a non-empty reply is saved through vars.mainp.SaveAllConf, yet
                        // allConference is replaced even when the reply list is empty.
                        vars.mainp.SaveAllConf(d);
                    }
                    allConference = new ObservableCollection<Conference>(d.listConference);
            }

            foreach (month v in vars.months) v.monthConferenceList.BatchBegin();
            for (int i = 0; i < listConference.Length; i++)
            {
                listConference[i] = new ObservableCollection<Conference>();
            }
            List<int> opens = new List<int>();
            foreach (Conference v in allConference)
            {
                try
                {
                    DateTime d1 = DateTime.ParseExact(v.Date_beg, "dd.MM.yyyy", CultureInfo.GetCultureInfo("ru-RU"));
                    for (int i = 0; i < vars.months.Length; i++)
                    {
                        if (d1.Month == th.mymonths[i].Month
                            && d1.Year == th.mymonths[i].Year)
                        {
                            listConference[i].Add(v);
                            if (opens.IndexOf(i) == -1) opens.Add(i);
                        }
                    }
                    
                }
                catch { }
            }
            try
            {
                foreach (Xamarin.Forms.Image I in th.alert) I.IsVisible = false;
                foreach (int x in opens) th.alert[x].IsVisible = true;
            }
            catch { }

            for (int i = 0; i < vars.months.Length; i++)
            {

                    vars.months[i].monthConferenceList.ItemsSource = listConference[i];
                    vars.months[i].monthConferenceList.BatchCommit();
            }
            // Compared to "" exactly, so only an explicit empty message counts as success.
            if (d.message == "")
            {
                res = true;
                loadFinish();
            }
            if (listConference[carousel.Position].Count == 0)
            {
                fempty.IsVisible = true;
                if ((carousel.Position < menuitems.Count) && (menuitems[carousel.Position] != null)) menuitems[carousel.Position].InputTransparent = true;
            }
            else
            {
                fempty.IsVisible = false;
                if ((carousel.Position < menuitems.Count) && (menuitems[carousel.Position] != null)) menuitems[carousel.Position].InputTransparent = false;
            }
            return res;
        }

        /// <summary>
        /// Runs the title filter for search mode. It applies only while searching on the main page,
        /// with data loaded and no spinner showing. It replaces the current page's collection with
        /// every conference from allConference whose title contains the entry text, compared in
        /// upper case, so the page can show matches from other months. An empty entry matches every
        /// title, because IndexOf of an empty string returns 0.
        /// </summary>
        private async Task<bool> UpdateSearchConfList()
        {
            if (!search) return false;
            if (vars.nav1.CurrentPage != vars.mdp) return false;
            if (Loading.IsVisible) return false;
            for (int i = 0; i < vars.months.Length; i++)
            {
                if (vars.months[i] == null) return false;
            }
            if (listConference == null) return false;
            if (allConference == null) return false;
            if (allConference.Count == 0) return false;
            if (listConference.Length <= carousel.Position) return false;
            if (listConference[carousel.Position] == null) return false;
            try
            {
                for (int i = 0; i < vars.months.Length; i++)
                {
                    vars.months[i].monthConferenceList.BatchBegin();
                }

                listConference[carousel.Position].Clear();
                foreach (Conference v in allConference)
                {
                    if (v.Title.ToUpper().IndexOf(sentry.Text.ToUpper()) != -1) listConference[carousel.Position].Add(v);
                }
                int cnt = listConference[carousel.Position].Count;
                // Shows the match count in the header, for example "НАЙДЕНО: 3" for three matching
                // titles.
                foundcnt.Text = "НАЙДЕНО: " + Convert.ToString(cnt);
                
                // Every month list is rebound, which also ends the batches begun above. Exceptions
                // are swallowed, but loadFinish still runs.
                for (int i = 0; i < vars.months.Length; i++)
                {
                    vars.months[i].monthConferenceList.ItemsSource = listConference[i];
                    vars.months[i].monthConferenceList.BatchCommit();
                }
            }
            catch { }
            loadFinish();
            return true;
        }

        /// <summary>
        /// Scroll handler for every month page; it moves the header up or down by the scroll delta.
        /// sliding doubles as a reentry guard while the header animation is awaited.
        /// </summary>
        private async void OnScrolled(object sender, Xamarin.Forms.ScrolledEventArgs e)
        {
            if (vars.nav1.CurrentPage != vars.mdp) return;
            for (int i = 0; i < vars.months.Length; i++)
            {
                if (vars.months[i] == null) return;
            }
            if (listConference == null) return;
            if (allConference == null) return;
            if (listConference.Length <= carousel.Position) return;
            if (listConference[carousel.Position] == null) return;
            if (menuitems == null) return;
            if (sliding) return;
            sliding = true;

            double translation = 0;

            var deltaY = e.ScrollY - lastscroll;
            double coef = 1.0;
            double maxscrolly = 0;
            // Scroll limit from card heights: 310 per conference, plus Expand_h when expanded,
            // minus 200. Three collapsed cards give 930 − 200 = 730, and an empty list is clamped
            // to 0. Scrolling past the limit snaps the page back and skips the header update.
            foreach(Conference c in listConference[carousel.Position])
            {
                if (c.Expanded) maxscrolly += (310 + c.Expand_h); else maxscrolly += 310;
            }
            maxscrolly -= 200.0;
            if (maxscrolly < 0) maxscrolly = 0;
            if (e.ScrollY > maxscrolly)
            {
                ((MyScrollView)sender).ScrollToAsync(0, maxscrolly, false);
                sliding = false;
                return;
            }
            // Both branches compute the same thing: the header moves opposite to the scroll delta,
            // so scrolling down by 20 moves it 20 further up.
            if (deltaY < 0) translation = this.Header.TranslationY - deltaY / coef;
            else
            {
                translation = this.Header.TranslationY - deltaY / coef;
            }
            // At the top of the list the header is fully shown. Otherwise its offset is clamped to
            // the range −HeaderMinHeight..0, that is −80..0.
            if (e.ScrollY <= 0) translation = 0;
            if (translation < -HeaderMinHeight)
            {
                translation = -HeaderMinHeight;

            }
            if (translation > 0)
            {
                translation = 0;

            }
            // Changes under 30 units are applied at once. Larger jumps animate over 100 ms, unless
            // power-save is on, in which case they are also applied at once.
            if (Math.Abs(Math.Abs(this.Header.TranslationY) - Math.Abs(translation)) < 30) this.Header.TranslationY = translation;
            else
            {
                if (vars.powerstate != 1) await this.Header.TranslateTo(this.Header.TranslationX, translation, 100);
                else this.Header.TranslationY = translation;
            }

            //Image title opacity
            double opacity = 1;

            // Fades the top panel over the first half of the header travel. An offset of −20 gives
            // 1 − 20/40 = 0.5; −2 gives 0.95, which snaps to 1; −38 gives 0.05, which snaps to 0;
            // anything past −40 goes negative and becomes 0.
            opacity = (1.0 - Math.Abs(translation / (HeaderMinHeight * 0.5)));
            if (opacity < 0.1f) opacity = 0f;
            if (opacity > 0.9f) opacity = 1.0f;

            foreach (Xamarin.Forms.View v in this.HeaderTopPanel.Children)
            {
                v.Opacity = opacity;
            }

            lastscroll = e.ScrollY;

            sliding = false;
        }

        /// <summary>
        /// Highlights month n in the strip. It moves the underline under column n, scrolls the
        /// strip so n is visible, and makes caption n full opacity with the others at 0.8. When
        /// navigate is true it also moves the carousel to n. A tap flashes the month image at 0.5
        /// and a swipe uses 0. It does nothing while searching, off the main page, or with an index
        /// outside 0..menuitems.Count − 1.
        /// </summary>
        private async Task<bool> setmenu(int n, bool byswipe, bool navigate)
        {
            if (menuitems == null) return false;
            if (n < 0 || n > menuitems.Count - 1) return false;
            if ((carousel.Position < 0) || (carousel.Position > menuitems.Count - 1)) return false;
            if (search) return false;
            if (vars.nav1.CurrentPage != vars.mdp) return false;

            for (int i = 0; i < vars.months.Length; i++)
            {
                if (vars.months[i] == null) return false;
            }

            try
            {
                float selectoroffset = 0.5f; int animspeed = 0;
                if (!byswipe)
                {
                    selectoroffset = 0.5f;
                    animspeed = 0;
                }
                else
                {
                    selectoroffset = 0.0f;
                    animspeed = 70;
                }
                // Whole columns that fit in the strip; for example, a width of 400 gives 400 / 140
                // = 2 after truncation.
                int vismonths = (int)(menuscroll.Width / mw);

                Task[] tasks = new Task[th.cap.Length + 3];

                tasks[0] = th.menu[n].FadeTo(selectoroffset, 70);
                // The underline animation is 70 ms per column crossed, plus 70 ms when swiping.
                // Tapping from month 6 to month 2 takes 4 × 70 = 280 ms.
                tasks[1] = sel.TranslateTo(mw * n, 0, (uint)(Math.Abs(carousel.Position - n) * 70 + animspeed));
                // Scrolls the strip only when n is off screen: to Start when it lies left of the
                // scroll offset, and to End when it lies past the last fully visible column.
                if (menuscroll.ScrollX > mw * n)
                {
                    tasks[2] = menuscroll.ScrollToAsync(th.menu[n], ScrollToPosition.Start, false);
                }
                if (mw * n > menuscroll.ScrollX + (vismonths - 1) * mw)
                {
                    tasks[2] = menuscroll.ScrollToAsync(th.menu[n], ScrollToPosition.End, false);
                }
                // Task.WhenAll rejects a null element, so the slot is filled with a completed task
                // when no scroll is needed.
                if (tasks[2] == null) tasks[2] = Task.CompletedTask;

                int j = 0;
                // Slots from 3 on hold one caption fade each; j walks the captions while i walks
                // the task slots.
                for (int i = 3; i < tasks.Length; i++)
                {
                    if (j == n) tasks[i] = th.cap[n].FadeTo(1, 50);
                    else tasks[i] = th.cap[j].FadeTo(0.8, 50);
                    j++;
                }
                if (vars.powerstate != 1) await Task.WhenAll(tasks);
                else
                {
                    th.menu[n].Opacity = selectoroffset;
                    sel.TranslationX = mw * n;
                    if (menuscroll.ScrollX > mw * n)
                    {
                        await menuscroll.ScrollToAsync(th.menu[n], ScrollToPosition.Start, false);
                    }
                    if (mw * n > menuscroll.ScrollX + (vismonths - 1) * mw)
                    {
                        await menuscroll.ScrollToAsync(th.menu[n], ScrollToPosition.End, false);
                    }
                    for (int i = 0; i < th.cap.Length; i++)
                    {
                        if (i == n) th.cap[i].Opacity = 1;
                        else th.cap[i].Opacity = 0.8;
                    }
                }
                if ((vars.powerstate != 1) && (!byswipe)) await th.menu[n].FadeTo(0, 50);
                th.menu[n].Opacity = 0;

                // When navigating, sliding is set before Position changes, so the carousel
                // handlers and OnScrolled ignore this programmatic move. Handle_PositionSelected
                // clears it again afterwards.
                if (carousel.Position == n) return true;
                if (navigate)
                {
                    sliding = true;
                    carousel.Position = n;
                }
            }
            catch { }
            return true;
        }

        /// <summary>
        /// Fires before a carousel property changes. For a Position change caused by the user, it
        /// uses dir from Handle_Scrolled to predict the neighbouring page, clamped to 0..Count − 1,
        /// and highlights it without navigating.
        /// </summary>
        private async void carousel_PropertyChanging(object sender, Xamarin.Forms.PropertyChangingEventArgs e)
        {
            if (sliding) return;
            if (menuitems == null) return;

            if (e.PropertyName == "Position")
            {
                int p = 1;

                if (dir)
                {
                    p = carousel.Position + 1;
                    if (p > menuitems.Count - 1) p = menuitems.Count - 1;
                }
                else
                {
                    p = carousel.Position - 1;
                    if (p < 0) p = 0;
                }
                await setmenu(p, true, false);
            }
            // The placeholder is hidden on every property change except IsSwipeEnabled, so
            // toggling swipe during search leaves it as it is.
            if (e.PropertyName != "IsSwipeEnabled") { fempty.IsVisible = false; }
        }
        
        /// <summary>
        /// Menu button: a short press animation, skipped in power-save mode, then opens the
        /// master-detail drawer. The image is disabled meanwhile to block repeated taps.
        /// </summary>
        private async void onMainbut(object sender, EventArgs args)
        {
            var img = (sender as Image);
            if (!img.IsEnabled) return;
            img.IsEnabled = false;

            if (vars.powerstate != 1)
            {
                await img.ScaleTo(0.9, 100);
                await img.ScaleTo(1, 100);
            }
            vars.mdp.IsPresented = true;
            img.IsEnabled = true;
        }
        /// <summary>
        /// Always returns true, so the platform's default back navigation never runs. An open auth
        /// dialog is hidden first; otherwise the user is asked to confirm exit, which is handled by
        /// the platform IExitApp service.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if ((vars.mp.authdialog != null) && (vars.mp.authdialog.Shadow.IsVisible == true))
            {
                vars.mp.authdialog.hide();
                return true;
            }
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool answer = await DisplayAlert("", "Уверены, что хотите выйти из приложения?", "Да", "Нет");
                if (answer == true)
                {
                    try
                    {
                        DependencyService.Get<IExitApp>().ExitApp();
                    }
                    catch { }
                }
            });

            return true;
        }

        /// <summary>
        /// Search button: toggles search before calling searchon or searchoff. This is why searchon
        /// sets search again and why setmenu stays blocked from this point on.
        /// </summary>
        public async void onSearch(object sender, EventArgs args)
        {
            var img = (sender as Image);
            if (!img.IsEnabled) return;
            img.IsEnabled = false;

            if (vars.powerstate != 1)
            {
                await img.ScaleTo(0.9, 100);
                await img.ScaleTo(1, 100);
            }

            search = !search;
            if (search) await searchon();
            else await searchoff();
            img.IsEnabled = true;
        }

        /// <summary>
        /// Enters search mode. It swaps the title for the search entry, clears and focuses the
        /// entry, and disables swiping and the month strip. It slides the header panel down 12
        /// units, shows the match counter, and snapshots the current month's list into
        /// tmpConference before the filter overwrites it.
        /// </summary>
        private async Task<bool> searchon()
        {
            if (menuitems == null) return false;
            if (carousel.Position < 0) return false;
            if (carousel.Position >= menuitems.Count) return false;
            if (menuitems[carousel.Position] == null) return false;

            title1.IsVisible = false;
            sbar.IsVisible = true;
            sentry.IsVisible = true;
            sentry.Text = "";
            sentry.Focus();

            searchbut.Source = "close_search.png";
            carousel.IsSwipeEnabled = false;
            menuscroll.IsEnabled = false;

            if (vars.powerstate != 1)
            {
                await Task.WhenAll(
                       menuscroll.FadeTo(0, 100),
                       HeaderTopPanel.TranslateTo(0, 12, 100)
                       );
            }
            menuscroll.Opacity = 0;
            HeaderTopPanel.TranslationY = 12;

            menuscroll.IsVisible = false;
            foundcnt.Opacity = 0;
            foundcnt.IsVisible = true;
            if (vars.powerstate != 1) await foundcnt.FadeTo(1, 100);
            foundcnt.Opacity = 1;

            if (carousel.Position < menuitems.Count) if (menuitems[carousel.Position] != null) menuitems[carousel.Position].InputTransparent = false;

            if (listConference != null && listConference.Length > carousel.Position && listConference[carousel.Position] != null)
            {
                tmpConference = new ObservableCollection<Conference>(listConference[carousel.Position]);
            }
            search = true;

            // The await covers only posting the filter to the main thread, not the filtering
            // itself, so this method returns before the results are shown.
            await Task.Factory.StartNew(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await UpdateSearchConfList();
                });
            });
            return true;
        }

        /// <summary>
        /// Leaves search mode. The header, the strip and swiping are restored, and the current page
        /// gets a fresh copy of the tmpConference snapshot in place of the filtered results. All
        /// month lists are rebound, and the placeholder is shown when the snapshot is empty.
        /// </summary>
        private async Task<bool> searchoff()
        {
            if (menuitems == null) return false;
            if (carousel.Position < 0) return false;
            if (carousel.Position >= menuitems.Count) return false;
            if (menuitems[carousel.Position] == null) return false;

            title1.IsVisible = true;
            sbar.IsVisible = false;
            sentry.IsVisible = false;
            searchbut.Source = "search.png";
            foundcnt.IsVisible = false;
            menuscroll.IsVisible = true;
            menuscroll.IsEnabled = true;
            if (vars.powerstate != 1)
            {
                await Task.WhenAll(
                    menuscroll.FadeTo(1, 100),
                    HeaderTopPanel.TranslateTo(0, 0, 100)
                    );
            }
            menuscroll.Opacity = 1;
            HeaderTopPanel.TranslationY = 0;

            listConference[carousel.Position] = new ObservableCollection<Conference>(tmpConference);
            for (int i = 0; i < vars.months.Length; i++)
            {
                vars.months[i].monthConferenceList.BatchBegin();
                vars.months[i].monthConferenceList.ItemsSource = listConference[i];
                vars.months[i].monthConferenceList.BatchCommit();
            }

            if (tmpConference.Count == 0)
            {
                fempty.IsVisible = true;
                if ((carousel.Position < menuitems.Count) && (menuitems[carousel.Position] != null)) menuitems[carousel.Position].InputTransparent = true;
            }
            carousel.IsSwipeEnabled = true;
            search = false;
            return true;
        }

        /// <summary>
        /// Runs when the carousel settles on a page. It clears sliding so the handlers react again,
        /// highlights the selected month, and brings the header back in full view. It takes the new
        /// page's ScrollY as lastscroll, so the next delta in OnScrolled is measured on this page.
        /// It also shows or hides the empty placeholder for the page.
        /// </summary>
        private async void Handle_PositionSelected(object sender, PositionSelectedEventArgs e)
        {
            if (menuitems == null) return;
            if (e == null) return;
            if (carousel.Position < 0) return;
            if (carousel.Position >= menuitems.Count) return;
            if (menuitems[carousel.Position] == null) return;
            sliding = false;
            if (e.NewValue >= 0 && e.NewValue < menuitems.Count) await setmenu(e.NewValue, true, false);

            await headermoveout();
            lastscroll = menuitems[carousel.Position].ScrollY;

            if (listConference != null && listConference.Length > carousel.Position && listConference[carousel.Position] != null)
            {
                if (listConference[carousel.Position].Count == 0)
                {
                    fempty.IsVisible = true;
                    if ((carousel.Position < menuitems.Count) && (menuitems[carousel.Position] != null)) menuitems[carousel.Position].InputTransparent = true;
                }
                else
                {
                    fempty.IsVisible = false;
                    if ((carousel.Position < menuitems.Count) && (menuitems[carousel.Position] != null)) menuitems[carousel.Position].InputTransparent = false;
                }
            }
        }

        /// <summary>
        /// During a swipe, moves the underline part of the way toward the neighbouring column, and
        /// records the direction in dir for carousel_PropertyChanging. The offset is e.NewValue ×
        /// 0.9 scaled by mw / 100 = 1.4: a value of 30 gives 37.8 units. Once the offset exceeds
        /// 0.55 × 140 = 77, for example at a value of 62 (78.12), it jumps to a full column of 140.
        /// </summary>
        private  async void Handle_Scrolled(object sender, CarouselView.FormsPlugin.Abstractions.ScrolledEventArgs e)
        {
            if (sliding) return;
            if (menuitems == null) return;
            try
            {
                double newpos = 0;
                if (e.Direction == CarouselView.FormsPlugin.Abstractions.ScrollDirection.Right)
                {
                    double tmppos = (mw / 100.0) * (e.NewValue * 0.9);
                    if (tmppos > mw) tmppos = mw;
                    if (tmppos > mw * 0.55) tmppos = mw;
                    newpos = mw * carousel.Position + tmppos;
                    dir = true;
                }
                if (e.Direction == CarouselView.FormsPlugin.Abstractions.ScrollDirection.Left)
                {
                    double tmppos = (mw / 100.0) * (e.NewValue * 0.9);
                    if (tmppos > mw) tmppos = mw;
                    if (tmppos > mw * 0.55) tmppos = mw;
                    newpos = mw * carousel.Position - tmppos;
                    dir = false;
                }
                if (vars.powerstate != 1) await sel.TranslateTo(newpos, 0, 70);
                sel.TranslationX = newpos;
            }
            catch { }
        }

        /// <summary>
        /// Keeps topimg fixed on screen while Header moves. It is shifted down by the amount the
        /// header moved up, and its height shrinks by the same amount: a header offset of −80 gives
        /// topimg TranslationY 80 and height 137 − 80 = 57.
        /// </summary>
        private void Header_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //изображение
            if (e.PropertyName == "TranslationY")
            {
                this.topimg.TranslationY = -this.Header.TranslationY;
                this.topimg.HeightRequest = 137 - this.topimg.TranslationY;
            }
        }

        /// <summary>
        /// Re-runs the title filter on the main thread after every text change. The await covers
        /// only the posting of that work.
        /// </summary>
        private async void sentry_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Factory.StartNew(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await UpdateSearchConfList();
                });
            });
        }
    }
}
