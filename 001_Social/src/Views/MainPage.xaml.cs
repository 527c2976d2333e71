/*
 * Runs the app's start page: it signs the user in through one of three OAuth services or a local
 * account path, stores the resulting profile, and writes lists of server data into the local
 * SQLite database. Each provider method builds an OAuth2Authenticator, attaches Completed and
 * Error handlers and opens the login UI. On success the handler fetches the profile JSON on a
 * background task, picks out the name and email fields and passes them to login, which saves them
 * and hands control back to the main thread. Shared state lives in the vars members (provider
 * code, user info, power state) and in App (database connections, connection type). The Save
 * methods share one pattern: return early on empty input, create the table if needed, delete the
 * rows for the batch's key, insert the new rows in one call, and swallow any exception.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;            
using System.Threading.Tasks;
using SQLite;
using Social.Models;
using System.Collections.Generic;
using Xamarin.Essentials;

using Xamarin.Auth;
using Xamarin.Auth.Presenters;
using Newtonsoft.Json.Linq;
using System.Text;
using Plugin.Connectivity;
using Social.Persistence;

namespace Social.Views
{
    public partial class MainPage : ContentPage
	{       
        /// <summary>
        /// Registers this instance in vars.mainp so other code can reach the page, hides the
        /// navigation bar, and on Android only asks a platform service, resolved through
        /// DependencyService, to hide the status bar.
        /// </summary>
        public MainPage()
		{
			InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            vars.mainp = this;

            if (Device.RuntimePlatform == "Android")
            {
                Xamarin.Forms.DependencyService.Get<Social.Services.IStatusBar>().HideStatusBar();                            
            }            
        }
        /// <summary>
        /// Drives the login hint and the spinner from one flag so the three controls never
        /// disagree: true shows and runs all of them, false hides and stops all of them.
        /// </summary>
        protected void ActivIndicator (bool state)
        {
            loginhint.IsVisible = state;
            activityIndicator.IsRunning = state;
            activityIndicator.IsVisible = state;
        }

        /// <summary>
        /// Every sign-in path ends here: the three OAuth Completed handlers and authNew. It
        /// replaces vars.userinfo with a new record built from the arguments, persists it, then
        /// queues the follow-up UI work on the main thread, because the OAuth callers run it from a
        /// task continuation. There is no await outside the lambda, so the returned task is already
        /// complete when the method returns.
        /// </summary>
        public async Task login(string mail, string dispname, string family, string name, string token, int provider)
        {            
            vars.userinfo = new UserInfo();

            vars.userinfo.family_name = family;
            vars.userinfo.given_name = name;
            vars.userinfo.displayed_id = dispname;
            vars.userinfo.email = mail;
            vars.userinfo.accesstoken = token;
            vars.userinfo.provider = provider;

            // Saved before the UI step, so the record is on disk even if hiding the dialog or the
            // later sign-in step fails.
            saveuserinfo(vars.userinfo);          

            try
            {
                string  fullName = vars.userinfo.family_name + " " + vars.userinfo.given_name;
                if (fullName == " ")
                {
                    fullName = vars.userinfo.displayed_id;
                }
                fullName = fullName + " " + vars.userinfo.email;
            }
            catch { }

            // BeginInvokeOnMainThread queues the lambda and returns at once, so login finishes
            // before the dialog is hidden. Inside the lambda, hide is awaited first, so
            // performsign starts only after that task completes.
            Device.BeginInvokeOnMainThread(async () => {
                await vars.mp.authdialog.hide();                
                
                await vars.mp.performsign();                                
            });
        }
        /// <summary>
        /// Keeps the userinfo table down to the latest record by deleting every row before
        /// inserting the new one. CreateTable has to come first: on a fresh database the DELETE
        /// would otherwise run against a missing table.
        /// </summary>
        public void saveuserinfo(UserInfo user)
        {
            // создаем таблицу, если она не создана
            App.database.CreateTable<UserInfo>();
            string q1 = "DELETE FROM userinfo";
            App.database.Execute(q1);
            App.database.Insert(user);
        }

        const string graphResourceUri = "https://Norrodex.onmicrosoft.com/YOUR-APP-ID";        

        ConferenceFavoriteRepository dataRepository;

        System.Threading.Timer timer1;
        System.Threading.Timer timer2;

        // авторизация
        Xamarin.Auth.OAuth2Authenticator auth;
        /// <summary>
        /// Starts Google sign-in. vars.provider is reset to 0, so a code left over from an earlier
        /// attempt does not survive; the Completed handler sets it to 1 only when the result is
        /// authenticated, then passes it to login. Each call creates a new authenticator and
        /// overwrites the auth field.
        /// </summary>
        public void authGoogle()
        {
            vars.provider = 0;

            // Create new OAuth2 authenticator for Google.
            auth = new OAuth2Authenticator(
    "YOUR-GOOGLE-CLIENT-ID.apps.googleusercontent.com",
    null,
    "https://www.googleapis.com/auth/userinfo.profile https://www.googleapis.com/auth/userinfo.email https://www.googleapis.com/auth/plus.login",
    new Uri("https://accounts.google.com/o/oauth2/auth"),
    new Uri("com.dordedex.social:/oauth2redirect"),
    new Uri("https://www.googleapis.com/oauth2/v3/token"),
    null,
    true /* true or false for PKCE protection. Check with Google if their API supports verified grant! */
);

            // Allow the user to cancel.
            auth.AllowCancel = true;

            // Set the title of the page. Android only.
            auth.Title = "Авторизация";

            // Don't show errors if they occur
            auth.ShowErrors = false;

            // Watch for when authentication has completed or is canceled.
            auth.BrowsingCompleted += Auth_BrowsingCompleted;
            
            // Raised when the OAuth flow ends, whether the user signed in or cancelled;
            // ea.IsAuthenticated tells the two apart.
            auth.Completed += (s, ea) =>
            {
                if (ea.IsAuthenticated)
                {   //произведена авторизация в сервисе
                    vars.provider = 1;                   
                     
                }

                StringBuilder sb = new StringBuilder();

                // The profile request is made only when an account with properties came back.
                // Without one, the handler does nothing beyond the provider-code check above.
                if (ea.Account != null && ea.Account.Properties != null)
                {
                    sb.Append("Token = ").AppendLine(ea.Account.Properties["access_token"] ?? "");
                    string token = ea.Account.Properties["access_token"];


                    // Signed with ea.Account, so the request carries the access token obtained by
                    // the flow; its response is the profile as JSON.
                    OAuth2Request request = new OAuth2Request("GET", new Uri("https://www.googleapis.com/plus/v1/people/me"), null, ea.Account);
                    // ContinueWith runs on a thread-pool thread, not the UI thread. If the request
                    // failed, t.Result rethrows the failure as an AggregateException, which lands
                    // in the catch below.
                    request.GetResponseAsync().ContinueWith(t =>
                    {
                        // when completed; an error is shown as an authentication error

                        try
                        {
                            var response = t.Result.GetResponseText();
                            sb.AppendLine(response ?? "");

                            var o = JObject.Parse(response);

                            // Null-conditional indexing yields null instead of throwing when a
                            // field is absent. For example, a profile with no emails array gives
                            // email = null, and login still runs with that null.
                            string email = o["emails"]?[0]?["value"]?.ToString();
                            string displayName = o["displayName"]?.ToString();
                            string familyName = o["familyName"]?.ToString();
                            string givenName = o["givenName"]?.ToString();

                            // Not awaited. login sends its UI work to the main thread itself, and
                            // vars.provider here is the value set at the top of this handler.
                            login(email, displayName, familyName, givenName, token, vars.provider);                            
                        }
                        catch (Exception ex)
                        {
                            // GetBaseException unwraps the AggregateException from t.Result, so
                            // the alert shows the underlying message. The alert is posted to the
                            // main thread because this code runs in the continuation.
                            Device.BeginInvokeOnMainThread(() => vars.mp.DisplayAlert("Authentication Error", "Error = " + ex.GetBaseException().Message, "OK"));
                        }
                    });
                }               
            };

            // If authentication failed.
            auth.Error += (s, ea) =>
            {
                // Raised on a failure, not on cancellation. Since ShowErrors is false, this
                // handler is the only place such an error reaches the user.
                StringBuilder sb = new StringBuilder();
                sb.Append("Error = ").AppendLine(ea.Message ?? "");
                                
                vars.mp.DisplayAlert("Authentication Error", sb.ToString(), "OK");
            };

            // Save the authenticator and present the UI.
            AuthenticationState.Authenticator = auth;
            // Present the OAuth UI
            PresentUILoginScreen(auth);
        }
        /// <summary>
        /// Same flow as authGoogle, but with provider code 2, an empty scope string and an
        /// authorize address that asks for a token response directly.
        /// </summary>
        public void authYandex()
        {
            vars.provider = 0;

            // Create new OAuth2 authenticator for Yandex.
            auth = new OAuth2Authenticator(
    "YOUR-YANDEX-CLIENT-ID",
    "YOUR-YANDEX-CLIENT-SECRET",
    "",
    new Uri("https://oauth.yandex.ru/authorize?response_type=token&client_id=YOUR-YANDEX-CLIENT-ID&client_secret=YOUR-YANDEX-CLIENT-SECRET"),
    new Uri("yxYOUR-YANDEX-CLIENT-ID:/"),
    new Uri("https://oauth.yandex.ru/token"),
    null,
    true /* true or false for PKCE protection. Check with Yandex if their API supports verified grant! */
);
            
            // Allow the user to cancel.
            auth.AllowCancel = true;

            // Set the title of the page. Android only.
            auth.Title = "Авторизация";

            // Don't show errors if they occur
            auth.ShowErrors = false;          
            
            // Watch for when authentication has completed or is canceled.
            auth.BrowsingCompleted += Auth_BrowsingCompleted;
            
            auth.Completed += (s, ea) =>
            {
                if (ea.IsAuthenticated)
                {   //произведена авторизация в сервисе
                    vars.provider = 2;
                }

                StringBuilder sb = new StringBuilder();

                if (ea.Account != null && ea.Account.Properties != null)
                {
                    sb.Append("Token = ").AppendLine(ea.Account.Properties["access_token"] ?? "");
                    string token = ea.Account.Properties["access_token"];

                    
                    // Besides being signed with ea.Account, this profile request also carries the
                    // token as a query parameter.
                    OAuth2Request request = new OAuth2Request("GET", new Uri("https://login.yandex.ru/info?format=json&oauth_token="+token), null, ea.Account);
                    request.GetResponseAsync().ContinueWith(t =>
                    {
                        // when completed; an error is shown as an authentication error

                        try
                        {
                            var response = t.Result.GetResponseText();                            
                            sb.AppendLine(response ?? "");

                            var o = JObject.Parse(response);

                            // The first element of emails is used as the address itself, not a
                            // nested value field as in authGoogle; display_name, last_name and
                            // first_name supply the other parts.
                            string email = o["emails"]?[0].ToString();
                            string displayName = o["display_name"]?.ToString();
                            string familyName = o["last_name"]?.ToString();
                            string givenName = o["first_name"]?.ToString();

                            login(email, displayName, familyName, givenName, token, vars.provider);
                        }
                        catch (Exception ex)
                        {
                            // Same unwrapping and main-thread alert as in authGoogle; an exception
                            // thrown inside login also ends up here, since login runs inside this
                            // try.
                            Device.BeginInvokeOnMainThread(() => vars.mp.DisplayAlert("Authentication Error", "Error = " + ex.GetBaseException().Message, "OK"));
                        }
                    }); 
                }                
            };

            // If authentication failed.
            auth.Error += (s, ea) =>
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Error = ").AppendLine(ea.Message ?? "");

                vars.mp.DisplayAlert("Authentication Error", sb.ToString(), "OK");
            };

            // Save the authenticator and present the UI.
            AuthenticationState.Authenticator = auth;
            // Present the OAuth UI
            PresentUILoginScreen(auth);
        }

        /// <summary>
        /// Same flow as authGoogle with provider code 3. The profile request names its fields
        /// explicitly, and those names are the keys read back from the JSON below.
        /// </summary>
        public void authFacebook()
        {
            vars.provider = 0;

            // Create new OAuth2 authenticator for Facebook.
            auth = new OAuth2Authenticator(
    "YOUR-FACEBOOK-APP-ID",
    "YOUR-FACEBOOK-APP-SECRET",
    "",
    new Uri("https://www.facebook.com/v3.2/dialog/oauth?client_id={YOUR-FACEBOOK-APP-ID}&response_type=token"),
    new Uri("https://com.dordedex.social:/oauth2redirect"),
    new Uri("https://graph.facebook.com/v3.2/oauth/access_token?client_id={YOUR-FACEBOOK-APP-ID}&redirect_uri={https://com.dordedex.social:/oauth2redirect}&client_secret={YOUR-FACEBOOK-APP-SECRET}"),
    null,
    true /* true or false for PKCE protection. Check with Facebook if their API supports verified grant! */
);

            // Allow the user to cancel.
            auth.AllowCancel = true;

            // Set the title of the page. Android only.
            auth.Title = "Авторизация";

            // Don't show errors if they occur
            auth.ShowErrors = false;

            // Watch for when authentication has completed or is canceled.
            auth.BrowsingCompleted += Auth_BrowsingCompleted;
            
            auth.Completed += (s, ea) =>
            {
                if (ea.IsAuthenticated)
                {   //произведена авторизация в сервисе
                    vars.provider = 3;
                }

                StringBuilder sb = new StringBuilder();

                if (ea.Account != null && ea.Account.Properties != null)
                {
                    sb.Append("Token = ").AppendLine(ea.Account.Properties["access_token"] ?? "");
                    string token = ea.Account.Properties["access_token"];

                    OAuth2Request request = new OAuth2Request("GET", new Uri("https://graph.facebook.com/me?fields=email,name,first_name,last_name"), null, ea.Account);
                    request.GetResponseAsync().ContinueWith(t =>
                    {
                        // when completed; an error is shown as an authentication error

                        try
                        {
                            var response = t.Result.GetResponseText();
                            sb.AppendLine(response ?? "");

                            var o = JObject.Parse(response);

                            // Here email is read as a top-level string, unlike the arrays in the
                            // other two handlers; name becomes the display id.
                            string email = o["email"]?.ToString();
                            string displayName = o["name"]?.ToString();
                            string familyName = o["last_name"]?.ToString();
                            string givenName = o["first_name"]?.ToString();

                            login(email, displayName, familyName, givenName, token, vars.provider);
                        }
                        catch (Exception ex)
                        {
                            Device.BeginInvokeOnMainThread(() => vars.mp.DisplayAlert("Authentication Error", "Error = " + ex.GetBaseException().Message, "OK"));
                        }
                    });
                }                
            };

            // If authentication failed.
            auth.Error += (s, ea) =>
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Error = ").AppendLine(ea.Message ?? "");

                // Shown directly, not through BeginInvokeOnMainThread, unlike the alerts raised
                // inside the continuations.
                vars.mp.DisplayAlert("Authentication Error", sb.ToString(), "OK");
            };

            // Save the authenticator and present the UI.
            AuthenticationState.Authenticator = auth;
            // Present the OAuth UI
            PresentUILoginScreen(auth);
        }

        /// <summary>
        /// Local account path with no external service: provider code 4 and a fixed token string go
        /// straight to login, with empty strings for both name parts, so the stored display id and
        /// email come only from the arguments.
        /// </summary>
        public void authNew(string dispname, string mail, string pas)
        {
            string firstName = "";
            string lastName = "";
            string token = "customtoken";

            vars.provider = 4;
            login(mail, dispname, firstName, lastName, token, vars.provider);
        }

        private void Auth_BrowsingCompleted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// OAuthLoginPresenter.Login opens the platform login UI for the given authenticator. The
        /// result arrives later through its Completed or Error events, not as a return value of
        /// this call.
        /// </summary>
        private void PresentUILoginScreen(OAuth2Authenticator authenticator)
        {
            var presenter = new Xamarin.Auth.Presenters.OAuthLoginPresenter();
            presenter.Login(authenticator);
        }

        /// <summary>
        /// Called on every appearance, but the once flag limits the set-up to the first one;
        /// subscribing again on later appearances would attach duplicate handlers to the
        /// connectivity and battery events.
        /// </summary>
        protected override async void OnAppearing()
        {
            // вызывается каждый раз когда страница видна пользователю
            if (once)
            {
                once = false;

                NetworkStatus n = new NetworkStatus();
                // The connection type is read at once, because ConnectivityChanged fires only on
                // later changes.
                App.connectType = n.GetConnectionType(CrossConnectivity.Current.ConnectionTypes);//получаем тип подключения
                CrossConnectivity.Current.ConnectivityChanged += UpdateNetworkInfo;//следим за подключениями

                // On Android the current energy-saver status is stored as an int and kept up to
                // date by the handler; on iOS the value is fixed at 0 and no event is subscribed.
                if (Device.RuntimePlatform == "Android")
                {
                    vars.powerstate = (int)Battery.EnergySaverStatus;

                    // Регистрируемся на изменения энергосбережения
                    Battery.EnergySaverStatusChanged += Power_EnergySaverStatusChanged;                    
                }

                if (Device.RuntimePlatform == "iOS")
                {
                    vars.powerstate = 0;                  
                }
            }
        }


        /// <summary>
        /// Copies each energy-saver change into vars.powerstate with the same int cast used in
        /// OnAppearing, so both writers use one encoding.
        /// </summary>
        private void Power_EnergySaverStatusChanged(object sender, Xamarin.Essentials.EnergySaverStatusChangedEventArgs e)
        {
            vars.powerstate = (int)e.EnergySaverStatus;
        }

        /// <summary>
        /// Starts true and is cleared on the first OnAppearing. Nothing sets it back, so the set-up
        /// runs once per page instance.
        /// </summary>
        bool once = true;

        /// <summary>
        /// Returns s cut just before the first occurrence of ", X", or s unchanged when that text
        /// is absent. For example, "Main St 5, X block" becomes "Main St 5". A null s throws from
        /// IndexOf.
        /// </summary>
        public string clearaddress(string s) {
            int i = s.IndexOf(", X");
            string res1 = s;
            if (i != -1)
            {
                res1 = s.Substring(0, i);
            }
            return res1;
        }
        // сохраняем Resources в БД
        public void SaveResToConfWithType(ResourcesData data, string ref_type_resource_id)
        {
            // These early returns run before the DELETE, so a null or empty reply keeps the old
            // rows instead of wiping them.
            if (data == null) { return; }
            if (data.listResources == null) { return; }
            if (data.listResources.Count == 0) { return; }

            try
            {
                List<Resources> list = data.listResources;
                // создаем таблицу, если она не создана
                App.database.CreateTable<AllResources>();
                //удалим старые данные
                string q1 = "DELETE FROM allresources WHERE ( (conference_id= ?) AND (ref_type_resource_id= ?) )";
                App.database.Execute(q1, list[0].Conference_id, ref_type_resource_id);

                List<AllResources> al = new List<AllResources>();

                foreach (Resources s in list)
                {
                    //добавляем
                    var v = new AllResources();
                    v.conference_id = s.Conference_id;
                    v.image_url = s.Image_url;
                    v.info_level1 = s.Info_level1;
                    v.info_level2 = s.Info_level2;
                    v.info_level3 = s.Info_level3;
                    v.order_num = s.Order_num;
                    v.ref_type_resource_id = s.Ref_type_resource_id;
                    v.ref_type_resource_name = s.Ref_type_resource_name;
                    v.resources_id = s.Resources_id;

                    al.Add(v);
                }
                // Passing true runs all inserts in one transaction, so a failure partway inserts
                // none of them. The DELETE above runs outside that transaction, and any exception
                // from either step is swallowed by the empty catch, so callers get no signal.
                App.database.InsertAll(al, true);                
            }
            catch { }
        }

        /// <summary>
        /// Same replace pattern, keyed only on conference_id taken from the first location; each
        /// Location field is copied one to one into an AllLocation row.
        /// </summary>
        public void SaveLocation(LocationData data)
        {
            if (data == null) { return; }
            if (data.listLocation == null) { return; }
            if (data.listLocation.Count == 0) { return; }

            try
            {
                List<Social.Models.Location> list = data.listLocation;
                // создаем таблицу, если она не создана
                App.database.CreateTable<AllLocation>();
                //удалим старые данные
                string q1 = "DELETE FROM alllocation WHERE(conference_id= ?)";
                App.database.Execute(q1, list[0].conference_id);

                List<AllLocation> al = new List<AllLocation>();

                foreach (Social.Models.Location s in list)
                {
                    //добавляем
                    var v = new AllLocation();
                    v.conference_id = s.conference_id;
                    v.address = s.address;
                    v.conference_location_id = s.conference_location_id;
                    v.description = s.description;
                    v.latitude = s.latitude;
                    v.longitude = s.longitude;
                    v.ref_location_id = s.ref_location_id;
                    v.ref_loc_ref_loc_id = s.ref_loc_ref_loc_id;
                    v.title = s.title;
                    v.zipcode = s.zipcode;

                    al.Add(v);
                }
                App.database.InsertAll(al, true);
            }
            catch { }
        }

        /// <summary>
        /// Async variant on App.databaseAsync. Being async void, it cannot be awaited and returns
        /// to its caller at the first await, so the table may still hold the old rows when the
        /// caller moves on. The conference key comes from the conferenceId argument, not from the
        /// data.
        /// </summary>
        public async void SaveQuestions(QuestionsData data, string conferenceId)
        {
            if (data == null) { return; }
            if (data.listQuestions == null) { return; }
            if (data.listQuestions.Count == 0) { return; }

            try
            {
                List<Questions> list = data.listQuestions;

                await App.databaseAsync.CreateTableAsync<AllQuestions>();//создали таблицу
                //удалим старые данные
                string q1 = "DELETE FROM allquestions WHERE (conference_id= ?)";
                await App.databaseAsync.ExecuteAsync(q1, conferenceId);

                List<AllQuestions> al = new List<AllQuestions>();

                foreach (Questions s in list)
                {
                    //добавляем
                    var v = new AllQuestions();
                    v.author = s.Author;
                    v.datetime = s.Datetime;
                    v.rawdatetime = s.Rawdatetime;
                    v.rating = s.Rating;
                    v.guid = s.GUID;
                    v.question = s.Question;
                    v.speaker = s.Speaker;                    
                    // Convert.ToInt32 turns a null conferenceId into 0 but throws FormatException
                    // for non-numeric text. By this point the DELETE has already run and the catch
                    // swallows the error, so that conference is left with no questions.
                    v.conference_id = Convert.ToInt32(conferenceId);

                    al.Add(v);
                }

                await App.databaseAsync.InsertAllAsync(al, true);
            }
            catch { }
        }
        /// <summary>
        /// Replaces the persons for one combination of conference, role and topic, with all three
        /// keys taken from the arguments, so persons with other roles or topics in the same
        /// conference stay. It is async void like SaveQuestions, so callers cannot wait for it to
        /// finish.
        /// </summary>
        public async void SavePersons(PersonData data, string conferenceId, string roleCode, string topicid)
        {
            if (data == null) { return; }
            if (data.listPerson == null) { return; }
            if (data.listPerson.Count == 0) { return; }

            try
            {
                List<Person> list = data.listPerson;

                await App.databaseAsync.CreateTableAsync<AllPersons>();//создали таблицу
                //удалим старые данные
                
                string q1 = "DELETE FROM allpersons WHERE ( (conference_id= ?) AND (role_code= ?) AND (topic_id= ?) )";
                await App.databaseAsync.ExecuteAsync(q1, conferenceId, roleCode, topicid);

                List<AllPersons> al = new List<AllPersons>();

                foreach (Person s in list)
                {
                    //добавляем
                    var v = new AllPersons();
                    v.about = s.About;
                    v.conference_id = Convert.ToInt32(conferenceId);
                    v.email = s.Email;
                    v.employee_id = s.Employee_id;
                    v.fio = s.Fio;
                    v.fio_manag = s.Fio_manag;
                    v.name = s.Name;
                    v.organization_sourse_id = s.Organization_sourse_id;
                    v.org_name = s.Org_name;
                    v.org_name_manag = s.Org_name_manag;
                    v.patronymic = s.Patronymic;
                    v.phone = s.Phone;
                    v.photo_url = s.Photo_url;
                    v.post = s.Post;
                    v.role_code = s.Role_code;
                    v.surname = s.Surname;
                    // Both conferenceId and topicid are converted inside the loop. A non-numeric
                    // value fails on the first row, after the DELETE, and nothing is inserted.
                    v.topic_id = Convert.ToInt32(topicid);                    

                    al.Add(v);
                }

                await App.databaseAsync.InsertAllAsync(al, true);
            }
            catch { }
        }

        /// <summary>
        /// Replaces the day list of one conference, keyed by the Conference_id of the first day in
        /// the batch.
        /// </summary>
        public void SaveDays(ConferenceDayData data)
        {
            if (data == null) { return; }
            if (data.listConferenceDay == null) { return; }
            if (data.listConferenceDay.Count == 0) { return; }

            try
            {
                List<ConferenceDay> list = data.listConferenceDay;
                // создаем таблицу, если она не создана
                App.database.CreateTable<AllConferenceDay>();
                //удалим старые данные
                string q1 = "DELETE FROM allconferenceday WHERE (conference_id= ?)";
                App.database.Execute(q1, list[0].Conference_id);

                List<AllConferenceDay> al = new List<AllConferenceDay>();

                foreach (ConferenceDay s in list)
                {
                    //добавляем
                    var v = new AllConferenceDay();
                    v.conference_day_id = s.Conference_day_id;
                    v.conference_id = s.Conference_id;
                    v.day_date = s.Day_date;
                    v.description = s.Description;
                    v.location_name = s.Location_name;
                    v.order_num = s.Order_num;
                    v.ref_location_id = s.Ref_location_id;

                    al.Add(v);
                }
                App.database.InsertAll(al, true);
            }
            catch { }
        }

        /// <summary>
        /// Keyed by conference day, not by conference: the DELETE clears the topics of the first
        /// topic's Conference_day_id, so a batch should cover a single day.
        /// </summary>
        public void SaveTopics(TopicData data)
        {
            if (data == null) { return; }
            if (data.listTopic == null) { return; }
            if (data.listTopic.Count == 0) { return; }

            try
            {
                List<Topic> list = data.listTopic;
                // создаем таблицу, если она не создана
                App.database.CreateTable<AllTopic>();
                //удалим старые данные
                string q1 = "DELETE FROM alltopic WHERE (conference_day_id= ?)";
                App.database.Execute(q1, list[0].Conference_day_id);

                List<AllTopic> al = new List<AllTopic>();

                foreach (Topic s in list)
                {
                    //добавляем
                    var v = new AllTopic();
                    v.conference_day_id = s.Conference_day_id;
                    v.description = s.Description;
                    v.place = s.Place;
                    // The RAW begin and end values from the model are what get stored as the topic
                    // times.
                    v.time_beg = s.time_begRAW;
                    v.time_end = s.time_endRAW;
                    v.title = s.Title;
                    v.topic_id = s.Topic_id;

                    al.Add(v);
                }
                App.database.InsertAll(al, true);
            }
            catch { }
        }

        /// <summary>
        /// Unlike the other savers, the DELETE here has no WHERE clause, so after a non-empty list
        /// the table holds exactly that list. Fields not copied from Conference are set to empty
        /// strings or 0, so those columns are never null for these rows.
        /// </summary>
        public void SaveAllConf(ConferenceData data)
        {
            if (data == null) { return; }
            if (data.listConference == null) { return; }
            if (data.listConference.Count == 0) { return; }
            try
            {
                List<Conference> list = data.listConference;
                // создаем таблицу, если она не создана
                App.database.CreateTable<AllConference>();
                //удалим старые данные
                string q1 = "DELETE FROM allconference";
                App.database.Execute(q1);

                List<AllConference> al = new List<AllConference>();

                foreach (Conference s in list)
                {//заполняем данные
                    var v = new AllConference();
                    v.title = s.Title;
                    v.conference_id = s.Conference_id;
                    v.code = "";
                    v.date_beg = s.Date_beg;
                    v.time_beg = s.Time_beg;
                    v.date_end = "";
                    v.adress = s.Adress;
                    v.lat = s.Lat;
                    v.lon = s.Lon;
                    v.overview = s.Overview;
                    v.image_url = "";
                    v.logo_url = "";
                    v.orgstructure_title = "";
                    v.person_qty = "";
                    v.survey_url = "";
                    v.sorttype = 0;
                    v.pass = "";
                    v.pass_required = 0;

                    al.Add(v);
                }
                App.database.InsertAll(al, true);
            }
            catch { }
        }
        /// <summary>
        /// Change(-1, -1) sets both due time and period to infinite, which stops timer2 without
        /// disposing it; the null-conditional call does nothing if the timer was never created.
        /// </summary>
        protected override void OnDisappearing()
        {            
            timer2?.Change(-1, -1);            
        }

        /// <summary>
        /// Recomputes App.connectType on every connectivity change, the same way OnAppearing does
        /// on first appearance. Errors are swallowed, so a failed lookup keeps the previous value.
        /// </summary>
        private void UpdateNetworkInfo(object sender,Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            try
            {                
                NetworkStatus n2 = new NetworkStatus();
                App.connectType = n2.GetConnectionType(CrossConnectivity.Current.ConnectionTypes);//получаем тип подключения
            }
            catch { }
      }

        /// <summary>
        /// Builds a comma-separated list of favourite conference ids. For example, ids 3 and 7 give
        /// ",3,7" in the loop and "3,7" once the leading comma is dropped. With no favourites it
        /// returns "-1", so the result is never empty. A new repository is created on every call
        /// and kept in dataRepository.
        /// </summary>
        public string getfavids() {
            string q = "-1";
            IList <ConferenceFavorite> conferenceFavoriteList = new List<ConferenceFavorite>();
            
            dataRepository = new ConferenceFavoriteRepository();
            conferenceFavoriteList = dataRepository.GetItems();
            if (conferenceFavoriteList.Count > 0)
            {
                q = "";
                foreach (var v in conferenceFavoriteList)
                {
                    q = q + "," + v.conference_id;
                }
                q = q.Substring(1);
            }
            return q;
        }
        /// <summary>
        /// Returning true tells Xamarin.Forms the back press has been handled, so the hardware back
        /// button neither pops nor leaves this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Public statics, so other code can read these settings without a MainPage instance.
        /// </summary>
        public static string clientId = "YOUR-AZURE-CLIENT-ID";
        public static string authority = "https://login.windows.net/common";
        public static string returnUri = "http://Conference-mobile";
    }
}
