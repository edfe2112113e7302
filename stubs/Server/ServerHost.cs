/*
 * Stand-in for the university's web service (it can't be had here). It keeps the data of one JSON
 * file in memory and computes each answer from it; what the app sends is stored there.
 * Paths: POST /api (q = apiQuery number, token, named parameters), POST /login, /reset, /version,
 * /gest, /upload; GET /useruploads/... serves uploaded files and /files/... the files beside the
 * server (the app's APK).
 */
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SOLDETRO.Server;

public static class ServerHost
{
    public static string DefaultData => Path.Combine(AppContext.BaseDirectory, "data.json");

    /// <summary>Starts the server on a free loopback port and returns it; its address is in Urls.</summary>
    public static WebApplication Start(string dataFile = null, string url = "http://127.0.0.1:0")
    {
        var store = new Store(dataFile ?? DefaultData);
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(url);
        builder.Services.AddSingleton(store);
        var app = builder.Build();
        var handlers = typeof(Api).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(m => m.GetCustomAttribute<QueryAttribute>() != null)
            .ToDictionary(m => (int)m.GetCustomAttribute<QueryAttribute>().Query,
                          m => (Func<Req, object>)m.CreateDelegate(typeof(Func<Req, object>)));

        app.MapPost("/api", async (HttpContext http) =>
        {
            var req = await Req.Read(http, store);
            if (!int.TryParse(req["q"], out int q) || !handlers.TryGetValue(q, out var handler))
                return Results.NotFound();
            if (req.User == null)
                return Results.Unauthorized();
            lock (store)
                return Json(handler(req));
        });
        app.MapPost("/login", async (HttpContext http) => { var r = await Req.Read(http, store); lock (store) return Json(Api.Login(r)); });
        app.MapPost("/reset", async (HttpContext http) => { var r = await Req.Read(http, store); lock (store) return Json(Api.Reset(r)); });
        app.MapPost("/version", () => Json(store.Data["versions"]));
        app.MapPost("/gest", async (HttpContext http) =>
        {
            var r = await Req.Read(http, store);
            return r.User == null ? Results.Unauthorized() : Json(store.Data["profiles"]?[r.User.Value<string>("id")]);
        });
        app.MapPost("/upload", async (HttpContext http) =>
        {
            var form = await http.Request.ReadFormAsync();
            var file = form.Files["file"];
            string folder = Path.Combine(store.UploadDir, form["folder"].ToString().Trim('/'));
            Directory.CreateDirectory(folder);
            using (var output = File.Create(Path.Combine(folder, Path.GetFileName(form["filename"].ToString()))))
                await file.CopyToAsync(output);
            return Json(new { result = true, message = "OK" });
        });
        app.MapGet("/useruploads/{**path}", (string path) => ServeFile(Path.Combine(store.UploadDir, "useruploads", path)));
        app.MapGet("/files/{**path}", (string path) => ServeFile(Path.Combine(AppContext.BaseDirectory, "files", path)));
        app.Start();
        return app;
    }

    static IResult ServeFile(string path) =>
        File.Exists(path) ? Results.File(File.ReadAllBytes(path), "application/octet-stream") : Results.NotFound();

    static IResult Json(object value) => Results.Text(JsonConvert.SerializeObject(value), "application/json");

    public static void Main(string[] args)
    {
        string data = null, url = "http://127.0.0.1:5080";
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--data") data = args[++i];
            else if (args[i] == "--urls") url = args[++i];
        }
        var app = Start(data, url);
        Console.WriteLine($"Server listening on {app.Urls.First()}");
        app.WaitForShutdown();
    }
}

/// <summary>The data file in memory, with the folder that uploads are written to.</summary>
public class Store
{
    public JObject Data { get; }
    public string UploadDir { get; } = Path.Combine(Path.GetTempPath(), "soldetro-server-" + Guid.NewGuid().ToString("N"));
    public Dictionary<string, string> Tokens { get; } = new();

    public Store(string file)
    {
        Data = JObject.Parse(File.ReadAllText(file));
    }
}

/// <summary>One request: its form fields, the signed-in user its token names, and the data.</summary>
public class Req
{
    public Dictionary<string, string> Form { get; private set; }
    public JObject Data { get; private set; }
    public JObject User { get; private set; }
    public Store Store { get; private set; }
    public string this[string key] => Form.TryGetValue(key, out var v) ? v : null;

    public string UserId => User?.Value<string>("id");
    public int UserType => User?.Value<int>("type") ?? 0;

    public DateTime Date(string key) => DateTime.Parse(this[key], null, System.Globalization.DateTimeStyles.RoundtripKind);

    /// <summary>The items of a list of the data, created empty when missing.</summary>
    public JArray List(string name) => (JArray)(Data[name] ??= new JArray());

    public static async Task<Req> Read(HttpContext http, Store store)
    {
        var form = http.Request.HasFormContentType ? await http.Request.ReadFormAsync() : null;
        var req = new Req
        {
            Store = store,
            Data = store.Data,
            Form = form?.ToDictionary(f => f.Key, f => f.Value.ToString()) ?? new Dictionary<string, string>()
        };
        if (req["token"] is string token && store.Tokens.TryGetValue(token, out var uid))
            req.User = store.Data["users"].Children<JObject>().FirstOrDefault(u => u.Value<string>("id") == uid);
        return req;
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class QueryAttribute : Attribute
{
    public apiQuery Query { get; }
    public QueryAttribute(apiQuery query) => Query = query;
}
