/*
 * Drives MainPage's cache-saving methods against the app's database and checks which rows remain
 * after each save. It then checks two of the page's string helpers and the animated Grid
 * row-resize extensions. Each test first awaits Launch, then reaches the page through the shared
 * vars and the tables through App.database, so rows written here stay visible to later tests
 * unless they are removed. Question and person saves are checked with Until rather than at once,
 * since their rows are expected to appear only after a while.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Social.Models;
using Social.Views;
using Xamarin.Forms;
using Xunit;

namespace Social.Tests
{
    /// <summary>
    /// MainPage's local cache: each save replaces the rows of its conference (or day).
    /// </summary>
    public class CacheTests : AppTest
    {
        public CacheTests(PhoneFixture fx) : base(fx) { }

        /// <summary>
        /// Read anew on every use from the shared vars, so it follows whatever page vars holds at
        /// that moment.
        /// </summary>
        static MainPage page => vars.mainp;

        /// <summary>
        /// Runs a scalar query on the app's database; every caller passes a count(*), so the result
        /// is a row count.
        /// </summary>
        static int Count(string sql) => App.database.ExecuteScalar<int>(sql);

        [Fact]
        public async Task EachSaveReplacesTheRowsOfItsConferenceOnly()
        {
            await Launch();
            // Builds a location row. conference_id is what the saves are grouped by, and each call
            // gets its own conference_location_id so the rows can be told apart.
            Location loc(int conf, int id, string address) => new Location { conference_id = conf, conference_location_id = id, address = address, latitude = 55.7 };
            page.SaveLocation(new LocationData { listLocation = new List<Location> { loc(1, 1, "a"), loc(1, 2, "b") } });
            page.SaveLocation(new LocationData { listLocation = new List<Location> { loc(2, 3, "c") } });
            // Trace: conference 1 holds a and b, then conference 2 gets c. This third save for
            // conference 1 must leave only its own address there, while c stays.
            page.SaveLocation(new LocationData { listLocation = new List<Location> { loc(1, 4, "Москва, Пречистенская набережная 15") } });
            Assert.Equal(new[] { "Москва, Пречистенская набережная 15" }, App.database.Query<AllLocation>("SELECT * FROM alllocation WHERE conference_id = 1").Select(l => l.address));
            Assert.Equal(1, Count("SELECT count(*) FROM alllocation WHERE conference_id = 2"));
            // An empty list names no conference, so the test expects nothing to be cleared:
            // conference 1 keeps its one row.
            page.SaveLocation(new LocationData { listLocation = new List<Location>() });
            Assert.Equal(1, Count("SELECT count(*) FROM alllocation WHERE conference_id = 1"));

            // Days are grouped the same way, by Conference_id. Days 11 and 12 are then replaced by
            // day 13 alone, which is recognised by its location_name.
            page.SaveDays(new ConferenceDayData { listConferenceDay = new List<ConferenceDay> { new ConferenceDay { Conference_id = 1, Conference_day_id = 11, Location_name = "Бар" }, new ConferenceDay { Conference_id = 1, Conference_day_id = 12 } } });
            page.SaveDays(new ConferenceDayData { listConferenceDay = new List<ConferenceDay> { new ConferenceDay { Conference_id = 1, Conference_day_id = 13, Location_name = "Зал" } } });
            Assert.Equal("Зал", Assert.Single(App.database.Query<AllConferenceDay>("SELECT * FROM allconferenceday WHERE conference_id = 1")).location_name);

            // Topics are grouped by day instead. Day 11 gets topics 1 and 2, and day 12 gets 3.
            // The third save must replace both topics of day 11 with topic 4, while day 12 keeps
            // its row. time_begRAW comes back in the time_beg column.
            page.SaveTopics(new TopicData { listTopic = new List<Topic> { new Topic { Conference_day_id = 11, Topic_id = 1, time_begRAW = "19:00" }, new Topic { Conference_day_id = 11, Topic_id = 2 } } });
            page.SaveTopics(new TopicData { listTopic = new List<Topic> { new Topic { Conference_day_id = 12, Topic_id = 3 } } });
            page.SaveTopics(new TopicData { listTopic = new List<Topic> { new Topic { Conference_day_id = 11, Topic_id = 4, time_begRAW = "20:00" } } });
            Assert.Equal("20:00", Assert.Single(App.database.Query<AllTopic>("SELECT * FROM alltopic WHERE conference_day_id = 11")).time_beg);
            Assert.Equal(1, Count("SELECT count(*) FROM alltopic WHERE conference_day_id = 12"));

            Resources res(int conf, int type, int id) => new Resources { Conference_id = conf, Ref_type_resource_id = type, Resources_id = id };
            // Resources are grouped by conference and type together, with the type passed as a
            // string. Type 5 gets 1 and 2, type 6 gets 3, and then a new type 5 save leaves 3 and
            // 4.
            page.SaveResToConfWithType(new ResourcesData { listResources = new List<Resources> { res(1, 5, 1), res(1, 5, 2) } }, "5");
            page.SaveResToConfWithType(new ResourcesData { listResources = new List<Resources> { res(1, 6, 3) } }, "6");
            page.SaveResToConfWithType(new ResourcesData { listResources = new List<Resources> { res(1, 5, 4) } }, "5");
            Assert.Equal(new[] { 3, 4 }, App.database.Query<AllResources>("SELECT * FROM allresources WHERE conference_id = 1 ORDER BY resources_id").Select(r => r.resources_id));

            Questions q(string guid) => new Questions { GUID = guid, Question = "?", Rating = "0" };
            // The conference comes from the string argument, not from the rows. The rows are
            // awaited with Until because they are expected to land later.
            page.SaveQuestions(new QuestionsData { listQuestions = new List<Questions> { q("a"), q("b") } }, "1");
            await Until(() => Count("SELECT count(*) FROM allquestions WHERE conference_id = 1") == 2);
            page.SaveQuestions(new QuestionsData { listQuestions = new List<Questions> { q("c") } }, "1");
            await Until(() => Count("SELECT count(*) FROM allquestions WHERE conference_id = 1") == 1
                && App.database.ExecuteScalar<string>("SELECT guid FROM allquestions WHERE conference_id = 1") == "c");

            Person p(string id, string role) => new Person { Employee_id = id, Role_code = role };
            // Persons are grouped by conference and role. Two ORG rows and one GUEST row make
            // three; a new ORG save must then leave one of each.
            page.SavePersons(new PersonData { listPerson = new List<Person> { p("1", "ORG"), p("2", "ORG") } }, "1", "ORG", "0");
            page.SavePersons(new PersonData { listPerson = new List<Person> { p("3", "GUEST") } }, "1", "GUEST", "0");
            await Until(() => Count("SELECT count(*) FROM allpersons WHERE conference_id = 1") == 3);
            page.SavePersons(new PersonData { listPerson = new List<Person> { p("4", "ORG") } }, "1", "ORG", "0");
            await Until(() => Count("SELECT count(*) FROM allpersons WHERE conference_id = 1 AND role_code = 'ORG'") == 1
                && Count("SELECT count(*) FROM allpersons WHERE conference_id = 1 AND role_code = 'GUEST'") == 1);
        }

        [Fact]
        public async Task FavouriteIdsAndAddressesAreCutForTheServer()
        {
            await Launch();
            // CreateTable makes sure the table exists before it is cleared, so getfavids starts
            // from no favourites.
            App.database.CreateTable<ConferenceFavorite>();
            App.database.DeleteAll<ConferenceFavorite>();
            // With no favourites the expected list is -1, not an empty string.
            Assert.Equal("-1", page.getfavids());
            App.database.Insert(new ConferenceFavorite { conference_id = 1 });
            App.database.Insert(new ConferenceFavorite { conference_id = 3 });
            Assert.Equal("1,3", page.getfavids());
            // Cleared again so the favourites added here do not reach later tests on the same
            // database.
            App.database.DeleteAll<ConferenceFavorite>();

            // A trailing part after the street address is expected to be removed, and an address
            // without one comes back unchanged.
            Assert.Equal("Москва, ул. Тверская 1", page.clearaddress("Москва, ул. Тверская 1, X-15"));
            Assert.Equal("Москва, ул. Тверская 1", page.clearaddress("Москва, ул. Тверская 1"));
        }

        [Fact]
        public async Task RowResizesMoveARowByAboutTheAskedAmountAndRestoreOpacity()
        {
            await Launch();
            await Main(async () =>
            {
                var g = new Grid { Opacity = 0.8 };
                // Rows start at 20 and 200 absolute units, followed by a star row whose Value is
                // 1.
                g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(200) });
                g.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                // Asks row 0 for 120 more: 20 + 120 = 140, checked within 12 of 139 because an
                // animation may end just short of its target. Afterwards the 0.8 opacity must be
                // back.
                await g.RowResizeHeight(0, 120, 400);
                Assert.InRange(g.RowDefinitions[0].Height.Value, 139 - 12, 139 + 12);
                Assert.Equal(0.8, g.Opacity, 3);
                // Shrinks row 0 by 100, from about 140 to about 40.
                await g.RowResizeHeight(0, -100, 400);
                Assert.InRange(g.RowDefinitions[0].Height.Value, 40 - 10, 40 + 10);

                double sum = g.RowDefinitions[0].Height.Value + g.RowDefinitions[1].Height.Value;
                // Moves height between rows 0 and 1. Their sum must stay the same while row 1 goes
                // from 200 to about 140.
                await g.RowResize2(0, 1, -60, 200);
                Assert.Equal(sum, g.RowDefinitions[0].Height.Value + g.RowDefinitions[1].Height.Value, 3);
                Assert.InRange(g.RowDefinitions[1].Height.Value, 140 - 12, 140 + 12);

                g.HeightRequest = 300;
                double before = g.RowDefinitions[1].Height.Value;
                // With the grid's own HeightRequest at 300, growing row 1 by 50 must grow the grid
                // by about the same, to between 345 and 360.
                await g.RowResizeHeightWithGrid(1, 50, 200);
                Assert.InRange(g.HeightRequest, 345, 360);
                Assert.InRange(g.RowDefinitions[1].Height.Value, before + 40, before + 60);

                // Row 2 is a star row of Value 1. Asking for 30 must leave it between 28 and 31,
                // and the opacity must still be 0.8.
                await g.RowResizeHeightWithCell(2, 30, 40);
                Assert.InRange(g.RowDefinitions[2].Height.Value, 28, 31);
                Assert.Equal(0.8, g.Opacity, 3);
            });
        }
    }
}
