// Stand-in for the program's project/user web service.
// Seeded from data.json (beside the binary); changes are kept in memory only and lost on exit.
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject();
var config = data["config"].AsObject();
var users = data["users"].AsArray();
var purchases = data["purchases"].AsArray();
var projects = data["projects"].AsArray();
var gate = new object();
var jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

var app = WebApplication.CreateBuilder(args).Build();

string Str(JsonNode n) => n is JsonValue v && v.TryGetValue<string>(out var s) ? s : null;
int Status(JsonNode p) => p?["Status"] is JsonValue v && v.TryGetValue<int>(out var s) ? s : 0;
string OwnerId(JsonNode p) => Str(p?["user"]?["_id"]);
string NewId() => Convert.ToHexString(RandomNumberGenerator.GetBytes(12)).ToLowerInvariant();
IResult Json(JsonNode n) => Results.Content(n.ToJsonString(jsonOptions), "application/json", Encoding.UTF8);
IResult List(Func<JsonNode, bool> keep) => Json(new JsonArray(projects.Where(keep).Select(p => p.DeepClone()).ToArray()));

// The user whose token is in "Authorization: Bearer <token>", or null. Call under the lock.
JsonNode TokenUser(HttpRequest req)
{
    var auth = req.Headers.Authorization.ToString();
    if (!auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
    var token = auth.Substring(7).Trim();
    return token.Length == 0 ? null : users.FirstOrDefault(u => Str(u?["token"]) == token);
}

app.MapGet("/publish/project", () => { lock (gate) return List(p => Status(p) == 1); });

app.MapGet("/projects/review", () => { lock (gate) return List(p => Status(p) != 1); });

app.MapGet("/projects", (HttpRequest req) =>
{
    lock (gate)
    {
        var id = Str(TokenUser(req)?["_id"]);
        return id == null ? Results.Unauthorized() : List(p => OwnerId(p) == id);
    }
});

app.MapGet("/publish/projects/user/{id}", (string id) => { lock (gate) return List(p => OwnerId(p) == id && Status(p) == 1); });

app.MapGet("/projects/buy", (HttpRequest req) =>
{
    lock (gate)
    {
        var id = Str(TokenUser(req)?["_id"]);
        if (id == null) return Results.Unauthorized();
        var bought = purchases.Where(b => Str(b?["user"]) == id).Select(b => Str(b?["project"])).ToHashSet();
        return List(p => bought.Contains(Str(p?["_id"])));
    }
});

app.MapPost("/publish/project", async (HttpRequest req) =>
{
    JsonObject item;
    try { item = await JsonNode.ParseAsync(req.Body) as JsonObject; }
    catch (JsonException) { item = null; }
    if (item == null) return Results.BadRequest();
    lock (gate)
    {
        var id = Str(item["_id"]);
        if (string.IsNullOrEmpty(id)) item["_id"] = id = NewId();
        var i = projects.ToList().FindIndex(p => Str(p?["_id"]) == id);
        if (i >= 0) projects[i] = item; else projects.Add(item);
        return Json(item);
    }
});

app.MapPost("/users", async (HttpRequest req) =>
{
    string name = null;
    try { name = Str((await JsonNode.ParseAsync(req.Body))?["nickname"])?.Trim(); }
    catch (JsonException) { }
    if (string.IsNullOrEmpty(name)) return Results.BadRequest();
    lock (gate)
    {
        var user = users.FirstOrDefault(u => Str(u?["nickname"]) == name);
        if (user == null)
        {
            user = new JsonObject { ["_id"] = NewId(), ["shortid"] = NewId()[..6], ["nickname"] = name };
            users.Add(user);
        }
        if (string.IsNullOrEmpty(Str(user["token"]))) user["token"] = Guid.NewGuid().ToString();
        return Json(user);
    }
});

app.MapGet("/users", (HttpRequest req) =>
{
    lock (gate)
    {
        var user = TokenUser(req);
        return user == null ? Results.Unauthorized() : Json(user);
    }
});

app.MapGet("/comfyui.json", () => { lock (gate) return Json(config); });

// The poster a project without its own shows: a blank placeholder beside data.json.
app.MapGet("/DefaultPoster.jpg", () => Results.File(Path.Combine(AppContext.BaseDirectory, "DefaultPoster.jpg"), "image/jpeg"));

app.Run();
