/*
 * Fetches event data (questions, participants, event days, locations) from a node server over HTTP
 * and maps the JSON replies into app models; it also posts new questions and votes. A single
 * HttpClient, created in the constructor, carries a JSON Accept header for every call. Each
 * request method resets its Bearer token from vars.userinfo just before sending. The question,
 * people, day and location methods build their JSON body by string concatenation and POST it to an
 * endpoint under vars.cursettings.nodeUrl. They wrap the reply array under an Everything key
 * before deserializing, then copy each JSON item into a display model, and request failures become
 * a user-facing message in the returned data. The conference list comes from built-in sample data
 * rather than the server.
 */
using Newtonsoft.Json;
using Plugin.Connectivity;
using Social.Models;
using Social.Models.JSON;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Social.Services
{
    /// <summary>
    /// Owns one HttpClient whose DefaultRequestHeaders are shared by every call made through the
    /// instance, so each request carries the Accept header and whatever Authorization header was
    /// set most recently.
    /// </summary>
    public class ReceptionData
    {

        private static  ReceptionData _instance;

        /// <summary>
        /// Creates an instance on first read and returns that same object afterwards; the
        /// constructor is public, so other instances with their own client can still be made.
        /// </summary>
        public static ReceptionData Instance
        {
            get { return _instance ?? (_instance = new ReceptionData()); }
        }

        /// <summary>
        /// Shared by all request methods; its default headers are mutated before each POST rather
        /// than set per request.
        /// </summary>
        HttpClient client;

        #region constructor

        public ReceptionData()
        {
            var httpHandler = new HttpClientHandler();
            // Redirect responses are followed by the handler, so callers see the final response's
            // status and body.
            httpHandler.AllowAutoRedirect = true;
            client = new HttpClient(httpHandler);

            // Caps buffered response bodies at 768000 bytes (256000 × 3); a larger reply makes the
            // read fail, which the Reception methods catch and turn into an error message.
            client.MaxResponseContentBufferSize = 256000*3;
            // TimeSpan(hours, minutes, seconds), so each request may take up to one minute before
            // it is cancelled.
            client.Timeout = new TimeSpan(0, 1, 0);

            // Added once here, so every later request asks for JSON without repeating the header.
            client.DefaultRequestHeaders.Accept.Add(
                         new MediaTypeWithQualityHeaderValue("application/json"));

        }
        #endregion

        #region test
        /// <summary>
        /// Sends an unauthenticated GET to getconflist and returns the raw body text, without
        /// checking the status code.
        /// </summary>
        public async Task<string> test()
        {

            // The string.Format call only replaces a {0} placeholder, if the URL has one, with
            // empty text; otherwise the URL is nodeUrl plus the path.
            var uri = new Uri(string.Format(vars.cursettings.nodeUrl + "/getconflist", string.Empty));
            var response = await client.GetAsync(uri);
            return await response.Content.ReadAsStringAsync();

        }

        #endregion

        /// <summary>
        /// Returns the first non-empty segment between '/' separators, so "a/b" gives "a" and
        /// "/a/b" also gives "a"; null or empty input gives "".
        /// </summary>
        string getregusers(string s)
        {
            if (string.IsNullOrEmpty(s)) return "";

            string[] ss = s.Split(new char[]{ '/'}, StringSplitOptions.RemoveEmptyEntries);

            if (ss.Length > 0) return ss[0];

            // Reached only when s holds nothing but '/' characters, for example "//", which is
            // returned unchanged.
            return s;

        }


        #region ReceptionQuestions

        /// <summary>
        /// Loads the questions for one event. It returns both the raw JSON items and the mapped
        /// Questions, plus a message that is empty on success and holds an error text when the
        /// request fails.
        /// </summary>
        public async Task<QuestionsData> ReceptionQuestions(string idConf)
        {
            var jlistQuestions = new List<QuestionsJSON>();
            var listQuestions = new List<Questions>();
            var message = "";
            var uri = new Uri(string.Format(vars.cursettings.nodeUrl + "/getquestionslist", string.Empty));

            // Re-read at each call, so a token obtained after login is used; with no user info the
            // header carries an empty Bearer value.
            client.DefaultRequestHeaders.Authorization =
                      new AuthenticationHeaderValue("Bearer", vars.userinfo == null ? "" : vars.userinfo.accesstoken);
            
            try
            {
                // idConf is inserted without quotes, so it must already be valid JSON number text,
                // e.g. "7" gives {"an_conference_id": 7}.
                string strpost = "\"an_conference_id\": " + idConf;

                var json = "{" + strpost + "}";

                var response = await client.PostAsync(uri, new StringContent(json, Encoding.UTF8, "application/json")).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);


                    

                    // An empty body or a bare "{}" counts as no data: the lists stay empty and
                    // message stays empty.
                    if ((!string.IsNullOrEmpty(content)) && (content != "{}"))
                    {

                        // Wrapping the array under an 'Everything' key lets the reply deserialize
                        // into the root object.
                        content = "{'Everything':" + content + "}";
                        jlistQuestions = JsonConvert.DeserializeObject<QuestionsRootObject>(content).QuestionsJSONs;


                    }

                }
                else
                {
                    // The two messages tell a non-success status apart from an exception; in the
                    // exception case the exception text is appended.
                    message = "Данные отсутствуют, т.к. возникла ошибка при связи с сервером.";
                }
            }
            catch (Exception ex)
            {
                message = "Данные отсутствуют, т.к. возникла ошибка: " + ex.Message;

            }


            // Mapping runs after the try block, so it also runs with whatever list the
            // deserializer produced.
            if (jlistQuestions.Count > 0)
            {
                foreach (var v in jlistQuestions)
                {
                    
                    var q = new Questions();
                    q.Author = v.author;

                    try
                    {
                        // Reformats the server timestamp with current-culture month names, e.g.
                        // "2019-03-12T19:00:00" becomes "12 Mar 2019 19:00" in an English culture;
                        // if parsing fails Datetime keeps its default and the raw text is still
                        // kept below.
                        q.Datetime = DateTime.Parse(v.datetime).ToString("dd MMM yyyy HH:mm");
                    }
                    catch{ }




                    q.Rawdatetime = v.datetime;
                    q.GUID = v.guid;
                    q.Question = v.question;
                    q.Rating = v.rating;
                    // The speaker is shown with an "@ " prefix, so "Smith" becomes "@ Smith".
                    q.Speaker = "@ " + v.speaker;


                    listQuestions.Add(q);
                }
            }
            


            // Returns the raw list as well, so callers can use fields not copied into Questions.
            return new QuestionsData()
            {
                listQuestions = listQuestions,
                listQuestionsJSON = jlistQuestions,
                message = message
            };
        }



        #endregion

        #region VoteForQuestion

        /// <summary>
        /// True when the server took the vote; false when it answers with an error or cannot be
        /// reached.
        /// </summary>
        public async Task<bool> VoteForQuestion(string guid,string devid)
        {
            var uri = new Uri(string.Format(vars.cursettings.nodeUrl + "/voteforquestion", string.Empty));

            client.DefaultRequestHeaders.Authorization =
                      new AuthenticationHeaderValue("Bearer", vars.userinfo == null ? "" : vars.userinfo.accesstoken);
            
            try
            {
                // Both values are placed inside quotes without escaping, giving {"av_guid":
                // "<guid>","av_device_uid": "<devid>"}.
                string strpost = "\"av_guid\": \"" + guid
                    + "\",\"av_device_uid\": \"" + devid + "\"";

                var json = "{" + strpost + "}";

                var response = await client.PostAsync(uri, new StringContent(json, Encoding.UTF8, "application/json")).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);


                    if ((!string.IsNullOrEmpty(content)) && (content != "{}"))
                    {

                        // Reshapes the reply text, but nothing reads it; the result depends on the
                        // status code alone.
                        content = content.Replace("\"", "'");
                        content = "{'Everything':" + content + "}";
                    }

                    // Any success status counts as an accepted vote, whatever the body says.
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        #endregion

        #region AskQuestion

        /// <summary>
        /// Posts a new question for the event. True when the server took it; errors are caught and
        /// give false.
        /// </summary>
        public async Task<bool> AskQuestion(string idConf,string author,string question,string speaker)
        {
            // Endpoint for submitting a question; it uses the same shared client and token
            // handling as the other calls.
            var uri = new Uri(string.Format(vars.cursettings.nodeUrl + "/askquestion", string.Empty));

            client.DefaultRequestHeaders.Authorization =
                      new AuthenticationHeaderValue("Bearer", vars.userinfo == null ? "" : vars.userinfo.accesstoken);
            
            try
            {
                // JsonConvert.ToString quotes and escapes the free text, so quotes or line breaks
                // in author, question or speaker still give valid JSON; idConf goes in unquoted as
                // a number.
                string strpost = 

                    "\"an_conference_id\": " + idConf

                    + ",\"av_author\": " + JsonConvert.ToString(author)
                    + ",\"av_question\": " + JsonConvert.ToString(question)
                    + ",\"av_speaker\": " + JsonConvert.ToString(speaker);

                var json = "{" + strpost + "}";

                var response = await client.PostAsync(uri, new StringContent(json, Encoding.UTF8, "application/json")).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);


                    if ((!string.IsNullOrEmpty(content)) && (content != "{}"))
                    {
                                    

                        content = content.Replace("\"", "'");
                        content = "{'Everything':" + content + "}";
                    }
                    
                    // Any success status is reported as true; the reply body does not affect the
                    // result.
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        #endregion

        #region ReceptionConference

        /// <summary>
        /// Builds a fixed list of four sample events, two in Moscow and two in Saint Petersburg,
        /// with dates as dd.MM.yyyy text, times as HH:mm text and coordinates as strings, and an
        /// empty message.
        /// </summary>
        Models.ConferenceData loadTestData()
        {




            // Each entry reuses the variable l with a fresh Conference, so the four list items are
            // separate objects.
            var listConference = new List<Conference>();
            var l = new Conference();
            l.Conference_id = 1;
            l.Title = "Networking Evening in Moscow";
            l.Date_beg = "12.03.2019";
            l.Time_beg = "19:00";
            l.Adress = "Москва, Пречистенская набережная 15 стр.1";
            l.Lat = "55.7386906";
            l.Lon = "37.6031835";
            l.Overview = "Приглашаем Вас на первый весенний нетворкинг - вечер The Social в Москве с самой качественной публикой для новых знакомств - комьюнити, интересующимся новыми идеями и трендами будущего. На мероприятии по традиции соберутся профессионалы из разных сфер деятельности и бизнеса, которые будут лично представлены друг другу нашими модераторами";
            listConference.Add(l);

            l = new Conference();
            l.Conference_id = 2;
            l.Title = "Networking Evening in Moscow";
            l.Date_beg = "04.02.2019";
            l.Time_beg = "19:00";
            l.Adress = "Москва, Берсеневская набережная, дом 6, строение 2";
            l.Lat = "55.740374";
            l.Lon = "37.6067563";
            l.Overview = "Приглашаем вас на первый «Сошиал» в этом году в Москве - в понедельник 4-го февраля в 19:00 в нашем привычном месте - Баре Диктатура на Берсеневской набережной, дом 6, строение 2. С неформальной мини - лекцией выступит ведущий научный сотрудник и кандидат биологических наук в сфере биоинженерии и биоинформатики, спикер одной из конференций TEDx в Москве, Иванов Пётр Сергеевич.Тема: «Кто в доме хозяин -человек или его ДНК ?»";
            listConference.Add(l);

            


            l = new Conference();
            l.Conference_id = 3;
            l.Title = "Networking Evening in Saint-Petersburg";
            l.Date_beg = "07.02.2019";
            l.Time_beg = "19:00";
            l.Adress = "Санкт-Петербург, ул. Достоевского, 19/21, лит. М";
            l.Lat = "59.9234414";
            l.Lon = "30.3443073";
            l.Overview = "Дорогие друзья!    Приглашаем на новый нетворкинг-вечер The Social в Санкт-Петербурге с самой качественной публикой для новых знакомств — комьюнити, интересующимся новыми идеями и трендами будущего. На мероприятии по традиции соберутся профессионалы из разных сфер деятельности и бизнеса, которые будут лично представлены друг другу нашими модераторами";
            listConference.Add(l);



            l = new Conference();
            l.Conference_id = 4;
            l.Title = "Networking Evening in Saint-Petersburg";
            l.Date_beg = "14.03.2019";
            l.Time_beg = "19:00";
            l.Adress = "Санкт-Петербург, ул. Достоевского, 19/21, лит. М";
            l.Lat = "59.9234414";
            l.Lon = "30.3443073";
            l.Overview = "Дорогие друзья! Рады пригласить вас на новый нетворкинг-вечер в Петербурге с самой качественной публикой для новых знакомств — комьюнити, интересующимся новыми идеями и трендами будущего. На мероприятии по традиции соберутся профессионалы из разных сфер деятельности и бизнеса, которые будут лично представлены друг другу нашими модераторами";
            listConference.Add(l);





            // No request is made here, so message is always empty and the list always has four
            // items.
            return new ConferenceData()
            {
                listConference = listConference,
                message = ""
            };
        }

        /// <summary>
        /// Ignores idList and searchStr and returns the sample data; with no await inside, the task
        /// completes synchronously.
        /// </summary>
        public async Task<ConferenceData> ReceptionConference(string idList, string searchStr)
        {
            return loadTestData();
        }


        #endregion



        /// <summary>
        /// Trims the text and turns straight apostrophes into guillemets in turn: odd occurrences
        /// become « and even ones become ». For example "Firm 'North'" becomes "Firm «North»", and
        /// an unmatched last apostrophe becomes «.
        /// </summary>
        string toword(string s)
        {
            if (string.IsNullOrEmpty(s)) return string.Empty;

            s = s.Trim();

            // n counts the apostrophes seen so far and picks the opening or closing mark.
            int n = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\'')
                {
                    n++;
                    if (n % 2 != 0)
                    {
                        // Remove then Insert of one character keeps the length unchanged, so index
                        // i and the loop bound stay valid while the string is rebuilt.
                        s = s.Remove(i, 1);
                        s = s.Insert(i, "«");
                    }
                    else
                    {
                        s = s.Remove(i, 1);
                        s = s.Insert(i, "»");
                    }

                }

            }

            return s;
        }

        

        #region ReceptionPerson

        /// <summary>
        /// Loads the people for an event, role and topic, and reshapes organisation and post text
        /// differently for the ORG role than for others. It also sets which contact fields the view
        /// shows.
        /// </summary>
        public async Task<PersonData> ReceptionPerson(string conferenceId,string roleCode,string topicId)
        {
            var jlistPerson = new List<PersonJSON>();
            var listPerson = new List<Person>();
            var message = "";
            var uri = new Uri(string.Format(vars.cursettings.nodeUrl + "/getemployeelist", string.Empty));

            client.DefaultRequestHeaders.Authorization =
                      new AuthenticationHeaderValue("Bearer", vars.userinfo == null ? "" : vars.userinfo.accesstoken);
            
            try
            {
                // conferenceId and topicId go in unquoted as numbers and roleCode inside quotes,
                // e.g. {"an_conference_id": 3,"av_role_code": "SPK","an_topic_id": 5}.
                string strpost = "\"an_conference_id\": " + conferenceId
                    + ",\"av_role_code\": \"" + roleCode
                    + "\",\"an_topic_id\": " + topicId;
                
                var json = "{" + strpost + "}";
                
                var response = await client.PostAsync(uri, new StringContent(json, Encoding.UTF8, "application/json")).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);


                    if ((!string.IsNullOrEmpty(content)) && (content != "{}"))
                    {

                        content = "{'Everything':" + content + "}";
                        jlistPerson = JsonConvert.DeserializeObject<PersonRootObject>(content).PersonJSONs;


                    }

                }
                else
                {
                    message = "Данные отсутствуют, т.к. возникла ошибка при связи с сервером.";
                }
            }
            catch (Exception ex)
            {
                message = "Данные отсутствуют, т.к. возникла ошибка: " + ex.Message;

            }




            if (jlistPerson.Count > 0)
            {
                foreach (var v in jlistPerson)
                {
                    var t = new Person();
                    t.Employee_id = v.employee_id;
                    t.Organization_sourse_id = v.organization_sourse_id;

                    // For non-ORG people the organisation text is '*'-separated and is reduced to
                    // at most two parts joined by bullets.
                    if (roleCode != "ORG")
                    {
                        try
                        {
                            // A null org_name throws here and the catch leaves every field as
                            // received; an empty name gets past the manag and post steps and then
                            // throws at the last-character check, so those two stay updated.
                            v.org_name = v.org_name.Trim();

                            // The part before the first '*' becomes the managing-organisation
                            // name; with no '*' it is the whole name.
                            v.org_name_manag = toword(v.org_name.Split('*')[0]);

                            // toword also trims, so the post loses outer spaces and gets
                            // guillemets in place of paired apostrophes.
                            v.post = toword(v.post);

                            // Unless the upper-cased name contains one specific organisation
                            // string, only the part before the first '*' is kept, so ss below has
                            // a single item; names containing it keep every part.
                            if (v.org_name.ToUpper().IndexOf("АО 'СЕВЕРСТАЛЬ МЕНЕДЖМЕНТ'") == -1)
                                v.org_name = v.org_name.Split('*')[0];

                            // Drops one trailing '*' before splitting; RemoveEmptyEntries below
                            // would also skip it, and doubled '*' give no empty parts.
                            if (v.org_name[v.org_name.Length - 1] == '*') v.org_name = v.org_name.Substring(0, v.org_name.Length - 1);

                            string[] ss = v.org_name.Split(
                                new char[] { '*' }
                                , StringSplitOptions.RemoveEmptyEntries
                                );


                            string result = "";
                            // fl caps the output at two parts, so "X*Y*Z" becomes "X •Y •" before
                            // the trailing bullet is removed.
                            int fl = 0;
                            if ((ss != null) && (ss.Length > 0))
                            {
                                for (int i = 0; i < ss.Length; i++)
                                {

                                    if (fl < 2)
                                    {


                                        result += ss[i] + " •";
                                        fl++;
                                    }
                                }

                            }

                            // 0x02022 is the bullet '•' appended after each part; removing the
                            // last one turns "X •Y •" into "X •Y ", and toword then trims it to "X
                            // •Y".
                            if ((result.Length > 0) && (result[result.Length - 1] == 0x02022))
                                result = result.Substring(0, result.Length - 1);


                            v.org_name = toword(result);
                        }
                        catch
                        {

                        }

                    }


                    // For ORG people every '*' separator becomes a bullet, keeping all parts, e.g.
                    // "A*B*" gives "A•B•" and then "A•B".
                    if (roleCode == "ORG")
                    {
                        try
                        {

                            v.org_name = v.org_name.Trim();
                            v.org_name_manag = toword(v.org_name.Split('*')[0]);
                            v.post = toword(v.post);

                            //записываем найденное к выводу
                            v.org_name = v.org_name.Replace('*', '•');

                            //удалем лишнюю точку, если есть
                            string s = v.org_name;
                            // Strips only one trailing bullet and only when the text has more than
                            // one character, so a lone "•" is kept.
                            if ((s.Length > 1) && (s[s.Length - 1] == 0x02022)) s = s.Substring(0, s.Length - 1);

                            v.org_name = toword(s);
                        }
                        catch
                        {

                        }

                    }


                    // Uses the reshaped name; if the try above failed part way, whatever was
                    // assigned before the failure is used.
                    t.Org_name = v.org_name;

                    t.Fio = v.fio;
                    t.Surname = v.surname;
                    t.Patronymic = v.patronymic;

                    t.Post = v.post;

                    // The photo address is the configured image base plus the server's relative
                    // path, joined with no separator added.
                    t.Photo_url = vars.cursettings.ImageUrl + v.photo_url;



                    t.About = v.about;
                    t.Phone = v.phone;
                    t.Email = v.email;
                    t.Role_code = v.role_code;
           
                    t.Fio_manag= v.fio_manag;
                    t.Org_name_manag = v.org_name_manag;


                    // Every mapped person starts as not the current person.
                    t.Current_person = 0;

                    // Flags are 0 or 1: organisers show phone and email but not post; everyone
                    // else shows post but not phone or email.
                    if (t.Role_code == "ORG") { 
                        t.Post_visible = 0;
                        t.Phone_visible = 1;
                        t.Email_visible = 1;
                    }
                    else
                    {
                        t.Post_visible = 1;
                        t.Phone_visible = 0;
                        t.Email_visible = 0;
                    }

                    listPerson.Add(t);
                }


            }




            return new PersonData()
            {
                listPerson = listPerson,
                listPersonJSON = jlistPerson,
                message = message
            };
        }


        #endregion


        #region ReceptionConferenceDay

        /// <summary>
        /// Loads the days of an event and reformats each day date as dd.MM.yyyy.
        /// </summary>
        public async Task<ConferenceDayData> ReceptionConferenceDay(string conferenceId)
        {
            var jlistConferenceDay = new List<ConferenceDayJSON>();
            var listConferenceDay = new List<ConferenceDay>();
            var message = "";
            var uri = new Uri(string.Format(vars.cursettings.nodeUrl + "/getdaylist", string.Empty));

            client.DefaultRequestHeaders.Authorization =
                      new AuthenticationHeaderValue("Bearer", vars.userinfo == null ? "" : vars.userinfo.accesstoken);
            
            try
            {
                // conferenceId is inserted unquoted as a number, the same body shape as the
                // location request.
                string strpost = "\"an_conference_id\": " + conferenceId;
                
                var json = "{" + strpost + "}";
                
                var response = await client.PostAsync(uri, new StringContent(json, Encoding.UTF8, "application/json")).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);


                    if ((!string.IsNullOrEmpty(content)) && (content != "{}"))
                    {

                        content = "{'Everything':" + content + "}";
                        jlistConferenceDay = JsonConvert.DeserializeObject<ConferenceDayRootObject>(content).ConferenceDayJSONs;


                    }

                }
                else
                {
                    message = "Данные отсутствуют, т.к. возникла ошибка при связи с сервером.";
                }
            }
            catch (Exception ex)
            {
                message = "Данные отсутствуют, т.к. возникла ошибка: " + ex.Message;

            }




            if (jlistConferenceDay.Count > 0)
            {
                foreach (var v in jlistConferenceDay)
                {
                    var t = new ConferenceDay();
                    t.Conference_day_id = v.conference_day_id;
                    t.Conference_id = v.conference_id;
                    // This parse sits outside any try, so an unparseable or null day_date throws
                    // out of the method instead of becoming a message.
                    t.Day_date = DateTime.Parse(v.day_date).ToString("dd.MM.yyyy");
                    t.Order_num = v.order_num;
                    t.Description = v.description;
                    t.Ref_location_id = v.ref_location_id;
                    t.Location_name = v.location_name;
                    t.Is_today = v.is_today;
                    
                    listConferenceDay.Add(t);
                }


            }




            return new ConferenceDayData()
            {
                listConferenceDay = listConferenceDay,
                listConferenceDayJSON = jlistConferenceDay,
                message = message
            };
        }


        #endregion


        #region ReceptionLocation

        /// <summary>
        /// Loads the event's locations; items are copied field by field with no reformatting.
        /// </summary>
        public async Task<LocationData> ReceptionLocation(string conferenceId)
        {
            var jlistLocation = new List<LocationJSON>();
            var listLocation = new List<Location>();
            var message = "";
            var uri = new Uri(string.Format(vars.cursettings.nodeUrl + "/getlocationlist", string.Empty));

            client.DefaultRequestHeaders.Authorization =
                      new AuthenticationHeaderValue("Bearer", vars.userinfo == null ? "" : vars.userinfo.accesstoken);
            
            try
            {
                // conferenceId must be number text, since it is inserted without quotes.
                string strpost = "\"an_conference_id\": " + conferenceId;
                
                var json = "{" + strpost + "}";
                
                var response = await client.PostAsync(uri, new StringContent(json, Encoding.UTF8, "application/json")).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);


                    if ((!string.IsNullOrEmpty(content)) && (content != "{}"))
                    {

                        content = "{'Everything':" + content + "}";
                        jlistLocation = JsonConvert.DeserializeObject<LocationRootObject>(content).LocationJSONs;


                    }

                }
                else
                {
                    message = "Данные отсутствуют, т.к. возникла ошибка при связи с сервером.";
                }
            }
            catch (Exception ex)
            {
                message = "Данные отсутствуют, т.к. возникла ошибка: " + ex.Message;

            }




            // A failed request leaves jlistLocation empty, so both returned lists are empty and
            // only message carries the error.
            if (jlistLocation.Count > 0)
            {
                foreach (var v in jlistLocation)
                {
                    var t = new Location();
                    t.conference_location_id = v.conference_location_id;
                    t.conference_id = v.conference_id;
                    t.ref_location_id = v.ref_location_id;
                    t.ref_loc_ref_loc_id = v.ref_loc_ref_loc_id;
                    t.latitude = v.latitude;
                    t.longitude = v.longitude;
                    t.title = v.title;
                    t.description = v.description;
                    t.zipcode = v.zipcode;
                    t.address = v.address;


                    listLocation.Add(t);
                }


            }




            // Returns raw and mapped lists together with the message, in the same shape as the
            // other Reception methods.
            return new LocationData()
            {
                listLocation = listLocation,
                listLocationJSON = jlistLocation,
                message = message
            };
        }


        #endregion

    }
}
