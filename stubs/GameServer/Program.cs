// Stand-in for the game's server (the backend CommunicationManager talks to): cloud saves, server time,
// campaigns and their ranks, player names, highscores, the HQ news and sale period, logged events.
// Every answer is a JSonObject {responseCode, type, data}; 200000 = success. State lives in <data>/state.json.
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Web;

int port = int.Parse(args.Length > 0 ? args[0] : "5080");
string dir = args.Length > 1 ? args[1] : "serverdata";
string newsFile = Path.Combine(AppContext.BaseDirectory, "news.json");
string stateFile = Path.Combine(dir, "state.json");
var jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
string[] blocked = { "admin", "moderator", "support", "fuck", "shit" };

Directory.CreateDirectory(dir);
State state = File.Exists(stateFile) ? JsonSerializer.Deserialize<State>(File.ReadAllText(stateFile)) : new State();
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"listening on http://127.0.0.1:{port}/ (data in {Path.GetFullPath(dir)})");

while (true)
{
    HttpListenerContext ctx = listener.GetContext();
    string path = ctx.Request.Url.AbsolutePath.Trim('/');
    var form = new NameValueCollection(ctx.Request.QueryString);
    using (var reader = new StreamReader(ctx.Request.InputStream))
    {
        form.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
    }
    Answer answer;
    try
    {
        answer = Handle(path, form, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        ctx.Response.StatusCode = answer == null ? 404 : 200;
    }
    catch (Exception e)
    {
        answer = new Answer(200400, "error", e.Message);
        ctx.Response.StatusCode = 400;
    }
    Console.WriteLine($"{path} user={form["user"]} -> {ctx.Response.StatusCode} {answer?.responseCode}");
    ctx.Response.ContentType = "application/json";
    ctx.Response.OutputStream.Write(Encoding.UTF8.GetBytes(Json(answer)));
    ctx.Response.Close();
}

Answer Handle(string path, NameValueCollection form, long now)
{
    string user = form["user"] ?? string.Empty;
    switch (path)
    {
        case "updates":
            var updates = new List<Answer>();
            if (form["what"] == "all")
            {
                updates.Add(state.saves.TryGetValue(user, out Save status)
                    ? new Answer(200000, "save", Json(new { status.index, status.forceload }))
                    : new Answer(200101, "save", string.Empty));
                updates.Add(new Answer(200000, "news", News(now)));
            }
            return new Answer(200000, "updates", Json(new { responses = updates }));
        case "save/load":
            if (!state.saves.TryGetValue(user, out Save save))
            {
                return new Answer(200101, "save", string.Empty);
            }
            return new Answer(200000, "save", Json(new { responses = new[] { new Answer(200000, "saveData", save.saveData), new Answer(200000, "eventData", save.eventData) } }));
        case "save/store":
            state.saves[user] = new Save(long.Parse(form["index"]), state.saves.TryGetValue(user, out Save old) && old.forceload, form["saveData"], form["eventData"]);
            return Stored(200000, "save", string.Empty);
        case "save/noforce":
            if (state.saves.TryGetValue(user, out Save forced))
            {
                state.saves[user] = forced with { forceload = false };
            }
            return Stored(200000, "save", string.Empty);
        case "time":
            return new Answer(200000, "time", now.ToString());
        case "campaign/start":
            string id = Guid.NewGuid().ToString("N");
            state.campaigns[id] = new Campaign(user, int.Parse(form["scenario"]), int.Parse(form["country"]), now, false);
            return Stored(200000, "campaign", id);
        case "campaign/check":
            bool known = state.campaigns.TryGetValue(form["campaign"] ?? string.Empty, out Campaign running) && running.user == user;
            return new Answer(200000, "campaign", (known ? running.started : 0) + "~" + now);
        case "campaign/end":
            if (!state.campaigns.TryGetValue(form["campaign"] ?? string.Empty, out Campaign done) || done.user != user || done.ended)
            {
                return new Answer(200102, "rank", "-1");
            }
            int seconds = int.Parse(form["seconds"]);
            state.campaigns[form["campaign"]] = done with { ended = true };
            state.scores.Add(new Score(user, done.scenario, done.country, seconds, now));
            int rank = 1 + Ranking(done.scenario, done.country, 0, now).Count(s => s.user != user && s.seconds < seconds);
            bool nameGone = !string.IsNullOrEmpty(form["name"]) && form["name"] != state.names.GetValueOrDefault(user);
            return Stored(nameGone ? 200104 : 200000, "rank", rank.ToString());
        case "name":
            string name = form["name"] ?? string.Empty;
            string result = name.Length < 3 ? "3"
                : name.Length > 16 ? "2"
                : !name.All(c => char.IsLetterOrDigit(c) || c is ' ' or '_' or '-' or '.') ? "4"
                : blocked.Any(b => name.Contains(b, StringComparison.OrdinalIgnoreCase)) ? "5"
                : state.names.Any(n => n.Key != user && string.Equals(n.Value, name, StringComparison.OrdinalIgnoreCase)) ? "1"
                : "0";
            if (result == "0")
            {
                state.names[user] = name;
            }
            return Stored(200000, "name", result);
        case "highscore":
            List<Score> ranked = Ranking(int.Parse(form["scenario"]), int.Parse(form["country"]), int.Parse(form["days"]), now);
            int mine = ranked.FindIndex(s => s.user == user);
            int from = Math.Max(10, mine - 5);
            int[] near = mine < 10 ? [] : Enumerable.Range(from, Math.Min(ranked.Count, mine + 6) - from).ToArray();
            string NameOf(Score s) => state.names.GetValueOrDefault(s.user, "Anonymous");
            return new Answer(200000, "highscore", Json(new
            {
                responseCode = ranked.Count == 0 ? 0 : 200000,
                playerName = state.names.GetValueOrDefault(user, string.Empty),
                top10Names = ranked.Take(10).Select(NameOf),
                top10Points = ranked.Take(10).Select(s => s.seconds),
                playerScoreNames = near.Select(i => NameOf(ranked[i])),
                playerScorePoints = near.Select(i => ranked[i].seconds),
                playerScoreRanks = near.Select(i => i + 1),
            }));
        case "log":
            File.AppendAllText(Path.Combine(dir, "events.log"), $"{DateTimeOffset.FromUnixTimeSeconds(now):o}\tuser={user}\t"
                + string.Join("\t", form.AllKeys.Where(k => k != "user").Select(k => k + "=" + form[k])) + "\n");
            return new Answer(200000, "log", string.Empty);
    }
    return null;
}

// best score per player, fastest first; days 0 = all time
List<Score> Ranking(int scenario, int country, int days, long now) => state.scores
    .Where(s => s.scenario == scenario && (country == -1 || s.country == country) && (days == 0 || s.time >= now - days * 86400L))
    .GroupBy(s => s.user).Select(g => g.MinBy(s => s.seconds)).OrderBy(s => s.seconds).ThenBy(s => s.time).ToList();

// published news, newest first, and the end of the sale period if one is running now (0 if none), in unix seconds
string News(long now)
{
    NewsFile file = JsonSerializer.Deserialize<NewsFile>(File.ReadAllText(newsFile));
    var news = file.news.Where(n => n.date.ToUnixTimeSeconds() <= now).OrderByDescending(n => n.date)
        .Select(n => new { date = n.date.ToUnixTimeSeconds(), n.title, n.content, link = n.link ?? string.Empty });
    bool sale = file.sale != null && file.sale.start.ToUnixTimeSeconds() <= now && now < file.sale.end.ToUnixTimeSeconds();
    return Json(new { news, saleEnd = sale ? file.sale.end.ToUnixTimeSeconds() : 0 });
}

Answer Stored(int code, string type, string data)
{
    File.WriteAllText(stateFile + ".tmp", Json(state));
    File.Move(stateFile + ".tmp", stateFile, true);
    return new Answer(code, type, data);
}

string Json(object value) => JsonSerializer.Serialize(value, jsonOptions);

record Answer(int responseCode, string type, string data);
record Save(long index, bool forceload, string saveData, string eventData);
record Campaign(string user, int scenario, int country, long started, bool ended);
record Score(string user, int scenario, int country, int seconds, long time);
record Period(DateTimeOffset start, DateTimeOffset end);
record NewsEntry(DateTimeOffset date, string title, string content, string link);
record NewsFile(Period sale, NewsEntry[] news);

class State
{
    public Dictionary<string, Save> saves { get; set; } = new();
    public Dictionary<string, Campaign> campaigns { get; set; } = new();
    public List<Score> scores { get; set; } = new();
    public Dictionary<string, string> names { get; set; } = new();
}
