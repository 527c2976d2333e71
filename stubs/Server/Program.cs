// Stand-in for the events server at vars.cursettings.nodeUrl (not to be had here) and for the
// sign-in services of Google, Yandex and Facebook. The events, their days, places, participants
// and questions come from data.json beside it; questions and votes are kept while it runs. For each
// provider it signs in the account that data.json holds for it, with a fresh token.
using System.Collections.Concurrent;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server;

public static class Program
{
    public static void Main(string[] args)
    {
        Create(args).Run();
    }

    /// <summary>
    /// The server with its data from --data (data.json beside it by default).
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.ClearProviders();
        var app = builder.Build();
        var store = new Store(app.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json"));

        // the events server: each reply is a JSON array in the field names the app reads
        app.MapGet("/getconflist", () => reply(store.List("conferences")));
        app.MapPost("/getquestionslist", (JsonObject q) =>
            reply(store.Questions(num(q, "an_conference_id"))));
        app.MapPost("/voteforquestion", (JsonObject q) =>
            reply(store.Vote(str(q, "av_guid"), str(q, "av_device_uid"))));
        app.MapPost("/askquestion", (JsonObject q) =>
            reply(store.Ask(num(q, "an_conference_id"), str(q, "av_author"), str(q, "av_question"), str(q, "av_speaker"))));
        app.MapPost("/getemployeelist", (JsonObject q) =>
            reply(store.Persons(num(q, "an_conference_id"), str(q, "av_role_code"), num(q, "an_topic_id"))));
        app.MapPost("/getdaylist", (JsonObject q) =>
            reply(store.List("days").Where(d => (int)d["conference_id"] == num(q, "an_conference_id"))));
        app.MapPost("/getlocationlist", (JsonObject q) =>
            reply(store.List("locations").Where(d => (int)d["conference_id"] == num(q, "an_conference_id"))));

        // the sign-in pages: Google, Yandex, Facebook
        app.MapGet("/o/oauth2/auth", (HttpRequest r) => store.Authorize("google", r));
        app.MapGet("/authorize", (HttpRequest r) => store.Authorize("yandex", r));
        app.MapGet("/v3.2/dialog/oauth", (HttpRequest r) => store.Authorize("facebook", r));

        // the profiles, in each provider's field names
        app.MapGet("/plus/v1/people/me", (HttpRequest r) => store.Profile("google", r, a => new JsonObject
        {
            ["displayName"] = a["display_name"]?.DeepClone(),
            ["familyName"] = a["last_name"]?.DeepClone(),
            ["givenName"] = a["first_name"]?.DeepClone(),
            ["emails"] = new JsonArray(new JsonObject { ["value"] = a["email"]?.DeepClone(), ["type"] = "account" }),
        }));
        app.MapGet("/info", (HttpRequest r) => store.Profile("yandex", r, a => new JsonObject
        {
            ["display_name"] = a["display_name"]?.DeepClone(),
            ["last_name"] = a["last_name"]?.DeepClone(),
            ["first_name"] = a["first_name"]?.DeepClone(),
            ["emails"] = new JsonArray(a["email"]?.DeepClone()),
        }));
        app.MapGet("/me", (HttpRequest r) => store.Profile("facebook", r, a => new JsonObject
        {
            ["name"] = a["display_name"]?.DeepClone(),
            ["last_name"] = a["last_name"]?.DeepClone(),
            ["first_name"] = a["first_name"]?.DeepClone(),
            ["email"] = a["email"]?.DeepClone(),
        }));
        return app;
    }

    static int num(JsonObject q, string name) => q[name] is JsonValue v && v.TryGetValue<int>(out var n) ? n : 0;

    static string str(JsonObject q, string name) => q[name]?.GetValue<string>();

    /// <summary>
    /// Text in a value goes as it is, quotes and Cyrillic included, as a Node server writes it.
    /// </summary>
    static IResult reply(IEnumerable<JsonNode> items) =>
        Results.Text(new JsonArray(items.Select(i => i.DeepClone()).ToArray()).ToJsonString(relaxed), "application/json");

    static readonly JsonSerializerOptions relaxed = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
}

sealed class Store
{
    readonly JsonObject data;
    readonly object gate = new();
    readonly HashSet<(string, string)> votes = new();
    readonly ConcurrentDictionary<string, (string provider, JsonObject account)> tokens = new();

    public Store(string file)
    {
        data = JsonNode.Parse(File.ReadAllText(file)).AsObject();
    }

    public IEnumerable<JsonNode> List(string name)
    {
        lock (gate) return ((data[name] as JsonArray) ?? new JsonArray()).ToList();
    }

    public IEnumerable<JsonNode> Questions(int conference)
    {
        lock (gate) return List("questions").Where(q => (int)q["conference_id"] == conference).Select(q => q.DeepClone()).ToList();
    }

    /// <summary>
    /// One vote a device for a question.
    /// </summary>
    public IEnumerable<JsonNode> Vote(string guid, string device)
    {
        lock (gate)
        {
            var q = List("questions").FirstOrDefault(x => (string)x["GUID"] == guid);
            if (q == null) return Array.Empty<JsonNode>();
            if (votes.Add((guid, device)))
                q["RATING"] = (int.Parse((string)q["RATING"] ?? "0") + 1).ToString();
            return new[] { q.DeepClone() };
        }
    }

    public IEnumerable<JsonNode> Ask(int conference, string author, string question, string speaker)
    {
        var q = new JsonObject
        {
            ["conference_id"] = conference,
            ["AUTHOR"] = author,
            ["DATETIME"] = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
            ["QUESTION"] = question,
            ["SPEAKER"] = speaker,
            ["RATING"] = "0",
            ["GUID"] = Guid.NewGuid().ToString(),
        };
        lock (gate) ((data["questions"] as JsonArray) ?? (JsonArray)(data["questions"] = new JsonArray())).Add(q);
        return new[] { q.DeepClone() };
    }

    /// <summary>
    /// The participants of a conference in a role; topic 0 means every topic.
    /// </summary>
    public IEnumerable<JsonNode> Persons(int conference, string role, int topic) =>
        List("persons").Where(p => (int)p["conference_id"] == conference
                                && (string)p["role_code"] == role
                                && (topic == 0 || (int)p["topic_id"] == topic));

    /// <summary>
    /// The provider's sign-in page: it sends the browser back to redirect_uri with a fresh token
    /// for the account it holds, or with access_denied when it holds none.
    /// </summary>
    public IResult Authorize(string provider, HttpRequest r)
    {
        string redirect = r.Query["redirect_uri"];
        if (string.IsNullOrEmpty(redirect)) return Results.BadRequest("redirect_uri is required");
        string state = r.Query["state"];
        var account = data["accounts"]?[provider] as JsonObject;
        var values = new List<string>();
        if (account == null) values.Add("error=access_denied");
        else
        {
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = (provider, account);
            values.Add("access_token=" + token);
            values.Add("token_type=bearer");
            values.Add("expires_in=3600");
        }
        if (!string.IsNullOrEmpty(state)) values.Add("state=" + Uri.EscapeDataString(state));
        return Results.Redirect(redirect + "#" + string.Join("&", values));
    }

    /// <summary>
    /// The signed-in account in the provider's field names; a token this provider did not give
    /// gets 401.
    /// </summary>
    public IResult Profile(string provider, HttpRequest r, Func<JsonObject, JsonObject> shape)
    {
        string auth = r.Headers.Authorization;
        string token = auth != null && auth.StartsWith("Bearer ") ? auth.Substring(7) : (string)r.Query["oauth_token"];
        if (token == null || !tokens.TryGetValue(token, out var t) || t.provider != provider) return Results.Unauthorized();
        return Results.Text(shape(t.account).ToJsonString(), "application/json");
    }
}
