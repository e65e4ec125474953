// Replacement for the ERP server (Odoo 11-style JSON-RPC web API) that GarteVel talks to. It answers
// the client's calls (sign-in and session, call_kw, search_read, followers, images, reports) from records
// kept in memory per database (abd, rjkt), seeded from seed.json beside this project. It routes on
// params.model/params.method, not on the URL.
//
// Start it:   dotnet run --project stubs/ErpServer -- --urls http://127.0.0.1:8069
// In process: await using var server = await ErpServer.ServerHost.StartAsync("http://127.0.0.1:0");
//             server.BaseUrl is "http://127.0.0.1:<port>/" (with the trailing slash the client expects).
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ErpServer
{
    /// <summary>A server started in process; disposing it stops it (and forgets its sessions and records).</summary>
    public sealed class RunningServer : IAsyncDisposable, IDisposable
    {
        internal WebApplication App;

        /// <summary>Base URL with a trailing slash, e.g. http://127.0.0.1:41234/.</summary>
        public string BaseUrl { get; internal set; }

        public async ValueTask DisposeAsync()
        {
            await App.StopAsync();
            await App.DisposeAsync();
        }

        public void Dispose() => DisposeAsync().AsTask().GetAwaiter().GetResult();
    }

    public static class ServerHost
    {
        /// <summary>Starts the server on url (port 0 picks a free port) with the given seed file (default: seed.json beside the program).</summary>
        public static async Task<RunningServer> StartAsync(string url = "http://127.0.0.1:0", string seedPath = null)
        {
            var app = Build(new string[0], seedPath, quiet: true);
            app.Urls.Clear();
            app.Urls.Add(url);
            await app.StartAsync();
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new RunningServer { App = app, BaseUrl = address.TrimEnd('/') + "/" };
        }

        public static async Task Main(string[] args)
        {
            var app = Build(args, null, quiet: false);
            if (app.Configuration["urls"] == null) app.Urls.Add("http://127.0.0.1:8069");
            await app.StartAsync();
            Console.WriteLine("ERP server replacement listening on " + string.Join(", ", app.Urls));
            await app.WaitForShutdownAsync();
        }

        static WebApplication Build(string[] args, string seedPath, bool quiet)
        {
            var builder = WebApplication.CreateSlimBuilder(args);
            builder.Logging.ClearProviders();
            if (!quiet) builder.Logging.AddSimpleConsole().SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            var server = new Server(JObject.Parse(File.ReadAllText(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"))), quiet ? null : Console.Error);
            app.Run(server.Handle);
            return app;
        }
    }

    /// <summary>Sessions, databases and the HTTP endpoints.</summary>
    sealed class Server
    {
        sealed class Session
        {
            public string Id;
            public Database Db;
            public int Uid;
            public DateTime Started = DateTime.UtcNow;
        }

        readonly JObject seed;
        readonly TextWriter log;
        readonly ConcurrentDictionary<string, Database> databases = new ConcurrentDictionary<string, Database>();
        readonly ConcurrentDictionary<string, Session> sessions = new ConcurrentDictionary<string, Session>();
        readonly ConcurrentDictionary<string, bool> csrfTokens = new ConcurrentDictionary<string, bool>();
        int replyId;

        /// <summary>1x1 grey PNG served where no image is stored.</summary>
        static readonly byte[] PlaceholderPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGM4AAAAwgDBUl5XUQAAAABJRU5ErkJggg==");

        public Server(JObject seed, TextWriter log)
        {
            this.seed = seed;
            this.log = log;
        }

        Database Db(string name) =>
            name != null && seed["databases"].Any(d => (string)d == name) ? databases.GetOrAdd(name, n => new Database(n, seed)) : null;

        static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();

        /// <summary>Session id from the X-Openerp-Session-Id header, the session_id cookie or query (up to a stray '?').</summary>
        Session FindSession(HttpRequest request)
        {
            string sid = request.Headers["X-Openerp-Session-Id"];
            if (string.IsNullOrEmpty(sid)) sid = request.Cookies["session_id"];
            if (string.IsNullOrEmpty(sid)) sid = ((string)request.Query["session_id"])?.Split('?')[0];
            return sid != null && sessions.TryGetValue(sid, out var s) ? s : null;
        }

        public async Task Handle(HttpContext ctx)
        {
            var request = ctx.Request;
            var path = request.Path.Value.Trim('/');
            try
            {
                if (HttpMethods.IsGet(request.Method))
                {
                    if (path == "web/csrf") await Text(ctx, Csrf());
                    else if (path == "web/image" || path.StartsWith("web/image/")) await Image(ctx, path);
                    else if (path.Contains("/static/")) await Bytes(ctx, PlaceholderPng, "image/png");
                    else ctx.Response.StatusCode = 404;
                    return;
                }
                if (request.HasFormContentType)
                {
                    var form = await request.ReadFormAsync();
                    if (path == "add-device") await AddDevice(ctx, form);
                    else if (path == "web/signup") await SignUp(ctx, form);
                    else if (path == "report/download") await Report(ctx, form);
                    else ctx.Response.StatusCode = 404;
                    return;
                }
                var body = JObject.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                var id = body["id"] ?? Interlocked.Increment(ref replyId);
                var p = body["params"] as JObject ?? new JObject();
                if (path == "web/session/authenticate")
                {
                    await Json(ctx, Reply(id, Authenticate(p)));
                    return;
                }
                var session = FindSession(request);
                if (session == null)
                {
                    await Json(ctx, Error(id, 100, "Odoo Session Expired", "odoo.http.SessionExpiredException", "Session expired"));
                    return;
                }
                if (path == "web/session/destroy")
                {
                    sessions.TryRemove(session.Id, out _);
                    await Json(ctx, Reply(id, JValue.CreateNull()));
                    return;
                }
                JToken result;
                lock (session.Db.Lock)
                {
                    var env = new Env(session.Db, session.Uid);
                    if (path == "web/model_access") result = Rules.ModelAccess(env);
                    else if (path == "mail/read_followers") result = Rules.ReadFollowers(env, p);
                    else if (p["model"] == null) throw new UserError("Missing model in params");
                    else if (p["method"] == null)
                    {
                        // The search_read endpoint: {model, domain, fields, limit, offset, sort}.
                        var model = (string)p["model"];
                        var all = env.Search(model, p["domain"], 0, 0, (string)p["sort"]);
                        var offset = p["offset"]?.Type == JTokenType.Integer ? (int)p["offset"] : 0;
                        var limit = p["limit"]?.Type == JTokenType.Integer ? (int)p["limit"] : 0;
                        var page = all.Skip(offset).Take(limit > 0 ? limit : int.MaxValue);
                        var fields = (p["fields"] as JArray)?.Select(f => (string)f).ToList();
                        result = new JObject { ["length"] = all.Count, ["records"] = new JArray(page.Select(r => env.Read(model, r, fields))) };
                    }
                    else result = env.Call((string)p["model"], (string)p["method"], p["args"] as JArray, p["kwargs"] as JObject);
                }
                await Json(ctx, Reply(id, result));
            }
            catch (Exception ex) when (!ctx.Response.HasStarted)
            {
                var userError = ex is UserError;
                log?.WriteLine($"{request.Path}: {ex.Message}");
                // Passing null gives the error a fresh number from the reply counter, not the
                // request's id, which Odoo echoes in its error replies.
                await Json(ctx, Error(null, 200, "Odoo Server Error", userError ? "odoo.exceptions.UserError" : ex.GetType().FullName, ex.Message, userError ? "" : ex.ToString()));
            }
        }

        #region JSON-RPC

        static JObject Reply(JToken id, JToken result) => new JObject { ["jsonrpc"] = "2.0", ["id"] = id, ["result"] = result };

        JObject Error(JToken id, int code, string message, string name, string text, string debug = "") => new JObject
        {
            ["jsonrpc"] = "2.0",
            ["id"] = id ?? Interlocked.Increment(ref replyId),
            ["error"] = new JObject
            {
                ["code"] = code,
                ["message"] = message,
                ["data"] = new JObject { ["name"] = name, ["debug"] = debug, ["message"] = text, ["arguments"] = new JArray(text), ["exception_type"] = code == 100 ? "internal_error" : "user_error", ["context"] = new JObject() },
            },
        };

        /// <summary>Indented, so that keys are written as "key": value (the client looks for "message": "Odoo Session Expired").</summary>
        static Task Json(HttpContext ctx, JObject o) => Bytes(ctx, Encoding.UTF8.GetBytes(o.ToString(Formatting.Indented)), "application/json");

        static Task Text(HttpContext ctx, string text) => Bytes(ctx, Encoding.UTF8.GetBytes(text), "text/plain; charset=utf-8");

        static async Task Bytes(HttpContext ctx, byte[] data, string type)
        {
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength = data.Length;
            await ctx.Response.Body.WriteAsync(data);
        }

        #endregion

        #region Session endpoints

        JObject Authenticate(JObject p)
        {
            var db = Db((string)p["db"]) ?? throw new UserError($"Database {(string)p["db"]} not found");
            lock (db.Lock)
            {
                var env = new Env(db, 0);
                var user = env.Search("res.users", new JArray { new JArray("login", "=ilike", (string)p["login"] ?? "") }).FirstOrDefault();
                if (user == null || (string)user["password"] != (string)p["password"]) throw new UserError("Access denied");
                var sid = NewToken();
                // A session lasts until web/session/destroy or until the server is disposed;
                // nothing here ends it after inactivity, unlike Odoo, which removes old stored
                // sessions.
                sessions[sid] = new Session { Id = sid, Db = db, Uid = (int)user["id"] };
                return Rules.SessionInfo(new Env(db, (int)user["id"]), sid);
            }
        }

        string Csrf()
        {
            var token = NewToken();
            // A token here is kept until one sign-up or report download uses it up, and it is not
            // tied to any session; Odoo instead signs its tokens with the session and accepts them
            // again until they expire.
            csrfTokens[token] = true;
            return token;
        }

        /// <summary>add-device: the user's push registration, one row per device uid.</summary>
        async Task AddDevice(HttpContext ctx, IFormCollection form)
        {
            var uid = int.TryParse(form["customer_id"], out var u) ? u : 0;
            var db = sessions.Values.Where(s => s.Uid == uid).OrderBy(s => s.Started).LastOrDefault()?.Db ?? throw new UserError("Unknown customer");
            int id;
            lock (db.Lock)
            {
                var env = new Env(db, uid);
                var vals = new JObject { ["user_id"] = uid, ["uid"] = (string)form["uid"], ["device_token"] = (string)form["device_token"], ["device_type"] = (string)form["device_type"], ["version"] = (string)form["version"] };
                var existing = env.Search("res.users.device", new JArray { new JArray("uid", "=", (string)form["uid"]) }).FirstOrDefault();
                if (existing != null) env.Write("res.users.device", new[] { id = (int)existing["id"] }, vals);
                else id = env.Create("res.users.device", vals);
            }
            await Json(ctx, Reply(null, new JObject { ["device_id"] = id }));
        }

        /// <summary>
        /// web/signup: a new portal user and partner; the CSRF token must be one this server issued.
        /// A refused sign-up answers 400 with the reason as text.
        /// </summary>
        async Task SignUp(HttpContext ctx, IFormCollection form)
        {
            var db = Db(seed["databases"].First().ToString());
            string refusal = !csrfTokens.TryRemove((string)form["csrf_token"] ?? "", out _) ? "Invalid CSRF token."
                : string.IsNullOrEmpty(form["login"]) ? "The email address is required."
                : form["password"] != form["confirm_password"] ? "Passwords do not match; please retype them." : null;
            lock (db.Lock)
            {
                var env = new Env(db, 1);
                if (refusal == null && env.Search("res.users", new JArray { new JArray("login", "=ilike", (string)form["login"]) }).Any())
                    refusal = "Another user is already registered using this email address.";
                if (refusal == null)
                {
                    var partner = env.Create("res.partner", new JObject { ["name"] = (string)form["name"], ["email"] = (string)form["login"] });
                    env.Create("res.users", new JObject { ["name"] = (string)form["name"], ["login"] = (string)form["login"], ["password"] = (string)form["password"], ["partner_id"] = partner, ["share"] = true, ["groups"] = new JArray("base.group_portal") });
                }
            }
            // Odoo's auth_signup answers a refused form with the sign-up page showing the error,
            // and a good one by signing in and redirecting; here the client gets only 400 and the
            // reason, or 200 and "ok", and no session is opened.
            if (refusal != null) ctx.Response.StatusCode = 400;
            await Text(ctx, refusal ?? "ok");
        }

        #endregion

        #region Images and reports

        /// <summary>
        /// web/image?model=&amp;id=&amp;field=, web/image/&lt;attachment id&gt;[/WxH], web/image/&lt;model&gt;/&lt;id&gt;/&lt;field&gt;;
        /// the stored base64 image, else a placeholder PNG.
        /// </summary>
        async Task Image(HttpContext ctx, string path)
        {
            var session = FindSession(ctx.Request);
            var q = ctx.Request.Query;
            var segments = path.Substring("web/image".Length).Trim('/').Split('/', StringSplitOptions.RemoveEmptyEntries);
            string model = q["model"], field = q["field"], data = null;
            var id = ((string)q["id"])?.Split('?')[0];
            if (segments.Length > 0 && int.TryParse(segments[0], out _)) { model = "ir.attachment"; id = segments[0]; field = "datas"; }
            else if (segments.Length >= 2) { model = segments[0]; id = segments[1]; field = segments.Length > 2 ? segments[2] : "image"; }
            if (session != null && model != null && int.TryParse(id, out var recId))
                lock (session.Db.Lock)
                {
                    var env = new Env(session.Db, session.Uid);
                    var rec = env.Rec(model, recId);
                    if (model == "res.users" && rec?[field ?? "image"] == null) rec = env.Rec("res.partner", Env.AsId(rec?["partner_id"]));
                    data = (string)rec?[field ?? "image"];
                }
            byte[] bytes = null;
            try { bytes = string.IsNullOrEmpty(data) ? null : Convert.FromBase64String(data); } catch (FormatException) { }
            bytes = bytes ?? PlaceholderPng;
            var type = bytes.Length > 3 && bytes[0] == 0xFF && bytes[1] == 0xD8 ? "image/jpeg" : bytes.Length > 3 && bytes[0] == 'G' && bytes[1] == 'I' ? "image/gif"
                : bytes.Length > 3 && bytes[0] == 0x89 && bytes[1] == 'P' ? "image/png" : "application/octet-stream";
            await Bytes(ctx, bytes, type);
        }

        /// <summary>
        /// report/download: data = ["/report/pdf/&lt;report&gt;/&lt;ids&gt;" or "/report/pdf/&lt;report&gt;?options=..&amp;context=..", "qweb-pdf"];
        /// a PDF listing each record of the report's model (seed "reports") with its fields and lines.
        /// </summary>
        async Task Report(HttpContext ctx, IFormCollection form)
        {
            var session = FindSession(ctx.Request);
            if (session == null) { ctx.Response.StatusCode = 401; return; }
            if (!csrfTokens.TryRemove((string)form["csrf_token"] ?? "", out _)) { ctx.Response.StatusCode = 400; return; }
            var url = (string)JArray.Parse(form["data"])[0];
            var rest = Uri.UnescapeDataString(url).Substring(url.IndexOf("/report/pdf/") + "/report/pdf/".Length);
            var query = rest.Contains('?') ? rest.Substring(rest.IndexOf('?') + 1) : "";
            var parts = (rest.Contains('?') ? rest.Substring(0, rest.IndexOf('?')) : rest).Split('/');
            var model = (string)seed["reports"][parts[0]] ?? throw new UserError($"Report {parts[0]} not found");
            var ids = parts.Length > 1 ? parts[1].Split(',').Select(int.Parse).ToList() : new List<int>();
            var options = query.Split('&').Where(kv => kv.StartsWith("options=")).Select(kv => JObject.Parse(kv.Substring(8))).FirstOrDefault();
            if (options?["form"]?["id"] != null) ids.Add(Env.AsId(options["form"]["id"]));
            var lines = new List<string>();
            lock (session.Db.Lock)
            {
                var env = new Env(session.Db, session.Uid);
                foreach (var rec in ids.Select(i => env.Rec(model, i)))
                {
                    if (rec == null) throw new UserError($"Record does not exist or has been deleted. ({model})");
                    lines.Add($"{parts[0]}: {env.DisplayName(model, rec)}");
                    foreach (var prop in rec.Properties().Where(x => x.Name != "id" && x.Name != "password" && !(x.Value.Type == JTokenType.String && ((string)x.Value).Length > 200)))
                    {
                        var kind = env.Field(model, prop.Name);
                        var v = env.Out(model, rec, prop.Name);
                        var text = kind.Kind == Kind.Many2one ? (v is JArray a ? (string)a[1] : "") : kind.Kind == Kind.Scalar ? v.ToString(Formatting.None).Trim('"')
                            : string.Join(", ", Env.Ids(v).Select(c => env.Rec(kind.Comodel, c)).Where(c => c != null).Select(c => env.DisplayName(kind.Comodel, c)));
                        lines.Add($"    {prop.Name}: {text}");
                    }
                    foreach (var rel in ((JObject)seed["relations"][model])?.Properties().Where(x => ((string)x.Value).Contains('/')) ?? Enumerable.Empty<JProperty>())
                    {
                        var kind = env.Field(model, rel.Name);
                        foreach (var child in Env.Ids(env.Get(model, rec, rel.Name)).Select(c => env.Rec(kind.Comodel, c)).Where(c => c != null))
                            lines.Add($"    - {env.DisplayName(kind.Comodel, child)}  " + string.Join("  ", child.Properties()
                                .Where(x => x.Value.Type == JTokenType.Integer || x.Value.Type == JTokenType.Float).Where(x => x.Name != "id" && env.Field(kind.Comodel, x.Name).Kind == Kind.Scalar).Select(x => $"{x.Name} {x.Value}")));
                    }
                }
            }
            ctx.Response.Headers["Content-Disposition"] = $"attachment; filename=\"{parts[0]}.pdf\"";
            await Bytes(ctx, Pdf(lines), "application/pdf");
        }

        /// <summary>A one-page PDF (Helvetica) showing the lines.</summary>
        static byte[] Pdf(IEnumerable<string> lines)
        {
            // Any character outside printable ASCII, accented letters included, prints as '?',
            // because the text goes into the PDF with the standard Helvetica font and no other
            // encoding.
            static string Escape(string s) => new string(s.Select(c => c < 32 || c > 126 ? '?' : c).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            // Only the first 60 lines are printed, all on one page, so a longer report is cut off,
            // whereas Odoo renders its QWeb report over as many pages as it needs.
            var content = "BT /F1 10 Tf 40 810 Td 13 TL\n" + string.Concat(lines.Take(60).Select(l => $"({Escape(l)}) '\n")) + "ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                $"<< /Length {content.Length} >>\nstream\n{content}\nendstream",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (var o in offsets) pdf.Append($"{o:D10} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        #endregion
    }
}
