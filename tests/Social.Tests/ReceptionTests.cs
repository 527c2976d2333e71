/*
 * Exercises ReceptionData's requests for questions, people, days, places and the conference list
 * against the server that PhoneFixture starts, and checks how the answers are reshaped for
 * display. Every test uses the single shared ReceptionData instance and the server of the "phone"
 * collection, so state the server keeps, such as asked questions and votes, lasts across tests.
 * The last test covers the two failure paths: a server that answers badly, and a URL where nothing
 * listens.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Social.Services;
using Xunit;

namespace Social.Tests
{
    /// <summary>
    /// ReceptionData against the events server stand-in.
    /// </summary>
    [Collection("phone")]
    public class ReceptionTests
    {
        /// <summary>
        /// Used only for ServerUrl, to build the expected photo address.
        /// </summary>
        readonly PhoneFixture fx;
        static ReceptionData data => ReceptionData.Instance;

        /// <summary>
        /// xUnit builds a new instance for each test, so this clears the static vars.userinfo
        /// before every test; the sign-in tests share that static state.
        /// </summary>
        public ReceptionTests(PhoneFixture fx)
        {
            this.fx = fx;
            vars.userinfo = null;
        }

        [Fact]
        public async Task QuestionsComeWithTheirDateAndSpeaker()
        {
            var d = await data.ReceptionQuestions("1");

            // An empty message marks success; the failure test below shows the same field filled
            // when a request fails.
            Assert.Equal("", d.message);
            Assert.Equal(2, d.listQuestions.Count);
            var q = d.listQuestions[0];
            // Datetime is formatted under the current culture, so the expected text uses the same
            // "dd MMM yyyy HH:mm" format instead of a literal. Rawdatetime keeps the ISO text as
            // received.
            Assert.Equal(new DateTime(2019, 3, 12, 19, 30, 0).ToString("dd MMM yyyy HH:mm"), q.Datetime);
            Assert.Equal("2019-03-12T19:30:00", q.Rawdatetime);
            // Speaker gains an "@ " prefix for display, while listQuestionsJSON keeps the bare
            // name, as the last assertion shows.
            Assert.Equal("@ Смирнова Анна", q.Speaker);
            Assert.Equal("Мария", q.Author);
            Assert.Equal("2", q.Rating);
            Assert.Equal("Смирнова Анна", d.listQuestionsJSON[0].speaker);
        }

        [Fact]
        public async Task AnAskedQuestionIsKeptAndAVoteRaisesItsRating()
        {
            // The text mixes double and single quotes to show they come back unchanged after the
            // round trip.
            Assert.True(await data.AskQuestion("3", "Ирина", "Что \"нового\" в 'этом' сезоне?", "Иванов Пётр"));
            // Assert.Single only holds while no other test asks a question for conference "3",
            // because the server keeps questions for the whole run.
            var q = Assert.Single((await data.ReceptionQuestions("3")).listQuestions);
            Assert.Equal("Что \"нового\" в 'этом' сезоне?", q.Question);
            // A new question starts with a rating of "0", and ratings are strings.
            Assert.Equal("0", q.Rating);

            Assert.True(await data.VoteForQuestion(q.GUID, "device-1"));
            Assert.Equal("1", (await data.ReceptionQuestions("3")).listQuestions[0].Rating);
        }

        [Fact]
        public async Task GuestsGetTheirFirstOrganisationSegmentsWithQuotesTurned()
        {
            var d = await data.ReceptionPerson("1", "GUEST", "0");

            Assert.Equal("", d.message);
            var petrov = d.listPerson.Single(p => p.Employee_id == "502");
            Assert.Equal("ООО «Ромашка»", petrov.Org_name);
            Assert.Equal("ООО «Ромашка»", petrov.Org_name_manag);
            Assert.Equal("Директор «по развитию»", petrov.Post);
            // Photo_url is vars.cursettings.ImageUrl, set by the fixture to ServerUrl + "/photo/",
            // followed by the file name.
            Assert.Equal(fx.ServerUrl + "/photo/petrov.jpg", petrov.Photo_url);
            // Guests show their post but hide their phone and email; organisers below get the
            // reverse, (0, 1, 1).
            Assert.Equal((1, 0, 0), (petrov.Post_visible, petrov.Phone_visible, petrov.Email_visible));

            var kozlov = d.listPerson.Single(p => p.Employee_id == "503");
            // This guest's expected name still keeps a bullet-joined second part, unlike the
            // single segment above.
            Assert.Equal("АО «СЕВЕРСТАЛЬ МЕНЕДЖМЕНТ» •Дирекция по персоналу", kozlov.Org_name);

            var sidorov = Assert.Single((await data.ReceptionPerson("2", "GUEST", "0")).listPerson);
            Assert.Equal("ИП Сидоров", sidorov.Org_name);
            // A lone opening quote becomes an opening guillemet with no closing one.
            Assert.Equal("Партнёр «Бета", sidorov.Post);
        }

        [Fact]
        public async Task OrganisersKeepEverySegmentAndShowTheirContacts()
        {
            var d = await data.ReceptionPerson("1", "ORG", "0");

            var org = Assert.Single(d.listPerson);
            // Organisers keep every segment joined by "•", while Org_name_manag holds only the
            // first.
            Assert.Equal("The Social•Организационный комитет•Москва", org.Org_name);
            Assert.Equal("The Social", org.Org_name_manag);
            Assert.Equal((0, 1, 1), (org.Post_visible, org.Phone_visible, org.Email_visible));
            Assert.Equal("ORG", org.Role_code);
        }

        [Fact]
        public async Task DaysComeAsDayMonthYearWithTheirPlace()
        {
            var d = await data.ReceptionConferenceDay("2");

            Assert.Equal("", d.message);
            // Day_date comes as day.month.year with two-digit day and month.
            Assert.Equal(new[] { "04.02.2019", "05.02.2019" }, d.listConferenceDay.Select(x => x.Day_date));
            Assert.All(d.listConferenceDay, x => Assert.Equal("Бар Диктатура", x.Location_name));
            // A conference without days gives an empty list.
            Assert.Empty((await data.ReceptionConferenceDay("3")).listConferenceDay);
        }

        [Fact]
        public async Task PlacesComeWithTheirAddress()
        {
            var d = await data.ReceptionLocation("1");

            var l = Assert.Single(d.listLocation);
            Assert.Equal("Москва, Пречистенская набережная 15 стр.1", l.address);
            // Compared to 7 decimal places, so small floating-point differences pass.
            Assert.Equal(55.7386906, l.latitude, 7);
            Assert.Equal("119034", l.zipcode);
        }

        [Fact]
        public async Task TestGivesTheConferenceList()
        {
            // test() returns raw JSON text; the ids must come back in this order.
            var list = JArray.Parse(await data.test());

            Assert.Equal(new[] { 1, 2, 3 }, list.Select(c => (int)c["conference_id"]));
        }

        [Fact]
        public async Task AFailingOrAbsentServerGivesEmptyListsWithTheMessage()
        {
            const string failed = "Данные отсутствуют, т.к. возникла ошибка при связи с сервером.";
            // The server answers, but "x" is not a valid id. The result carries the fixed failure
            // message and empty lists, and AskQuestion returns false.
            var q = await data.ReceptionQuestions("x");
            Assert.Equal(failed, q.message);
            Assert.Empty(q.listQuestions);
            Assert.Equal(failed, (await data.ReceptionPerson("x", "ORG", "0")).message);
            Assert.Equal(failed, (await data.ReceptionConferenceDay("x")).message);
            Assert.Equal(failed, (await data.ReceptionLocation("x")).message);
            Assert.False(await data.AskQuestion("x", "Ирина", "?", ""));

            var url = vars.cursettings.nodeUrl;
            // Nothing listens on this loopback port, so every request fails to connect. The
            // message then begins with a different prefix followed by the error's own text.
            vars.cursettings.nodeUrl = "http://127.0.0.1:1";
            try
            {
                var p = await data.ReceptionPerson("1", "ORG", "0");
                Assert.StartsWith("Данные отсутствуют, т.к. возникла ошибка: ", p.message);
                Assert.Empty(p.listPerson);
                Assert.StartsWith("Данные отсутствуют, т.к. возникла ошибка: ", (await data.ReceptionQuestions("1")).message);
                Assert.Empty((await data.ReceptionConferenceDay("1")).listConferenceDay);
                Assert.Empty((await data.ReceptionLocation("1")).listLocation);
                Assert.False(await data.VoteForQuestion("6f1c2a9e-4f7b-4d5e-9a41-0c3b8e2d1a01", "device-1"));
            }
            finally
            {
                // nodeUrl is static and shared by every later test, so it is restored even when an
                // assertion fails.
                vars.cursettings.nodeUrl = url;
            }
        }
    }
}
