// Stand-in for the construction cloud's REST API (api host), its OAuth sign-in (login host) and its file storage,
// as the SDK (Veldalin.Api) and the plug-ins call them; the real service is not served here. An in-memory JSON
// store on 127.0.0.1 only, answering from what callers stored.
// Run: dotnet run --project stubs/VeldalinServer -- --urls http://127.0.0.1:PORT
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.WebUtilities;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var urls = builder.Configuration["urls"] ?? "http://127.0.0.1:5080";
foreach (var url in urls.Split(';', StringSplitOptions.RemoveEmptyEntries))
{
    if (new Uri(url).Host is not ("127.0.0.1" or "localhost"))
    {
        Console.Error.WriteLine($"Refusing to listen on {url}: 127.0.0.1 only.");
        return 1;
    }
}

builder.WebHost.UseUrls(urls);
var app = builder.Build();
var stub = new Stub(long.TryParse(builder.Configuration["VELDALIN_STUB_EXPIRES_IN"], out var expiresIn) ? expiresIn : 7200);

app.Use(next => ctx => stub.Gate(ctx, next));
app.MapGet("/oauth/authorize", (HttpRequest r) => stub.Authorize(r));
app.MapPost("/oauth/token", (HttpRequest r) => stub.Token(r));
app.MapPost("/oauth/revoke", (HttpRequest r) => stub.Revoke(r));
app.MapPost("/_stub/fail", (HttpRequest r) => stub.Fail(r));
app.MapPost("/_stub/config", (HttpRequest r) => stub.Configure(r));
app.MapPut("/_storage/uploads/{uuid}/{n:int}", (HttpRequest r, string uuid, int n) => stub.PutSegment(r, uuid, n));
app.MapPost("/_storage/uploads/{uuid}", (HttpRequest r, string uuid) => stub.PostUpload(r, uuid));
app.MapGet("/_storage/files/{id}", (string id) => stub.Download(id));
app.MapPut("/_storage/blobs/{**name}", (HttpRequest r, string name) => stub.PutBlob(r, name));
app.MapGet("/_storage/blobs/{**name}", (string name) => stub.GetBlob(name));
app.Map("/rest/{version}/{**path}", (HttpContext ctx, string? path) => stub.Rest(ctx, path ?? ""));
app.Run();
return 0;

sealed class Stub(long expiresIn)
{
    readonly object _gate = new();
    readonly Dictionary<string, List<JsonObject>> _items = new();     // collection path (version dropped) -> objects
    readonly Dictionary<string, List<JsonObject>> _documents = new(); // path PUT/PATCHed without an id -> one object per scope
    readonly Dictionary<string, (JsonObject Upload, byte[]?[] Parts)> _uploads = new();
    readonly Dictionary<string, byte[]> _blobs = new();
    readonly Dictionary<string, JsonObject> _users = new();           // login -> user
    readonly Dictionary<string, JsonObject> _codes = new();           // unused authorization code -> user
    readonly Dictionary<string, (JsonObject User, long Expires, string Refresh)> _access = new();
    readonly Dictionary<string, (JsonObject User, string Access)> _refresh = new();
    readonly Queue<int> _fails = new();
    long _nextId, _expiresIn = expiresIn, _windowStart;
    int _rateLimit = 3600, _rateWindow = 3600, _used;

    // Rate-limit headers on every answer; forced failures, the rate limit and the bearer check for /rest.
    public async Task Gate(HttpContext ctx, RequestDelegate next)
    {
        var api = ctx.Request.Path.StartsWithSegments("/rest");
        var status = 0;
        lock (_gate)
        {
            var now = Now();
            if (now >= _windowStart + _rateWindow) { _windowStart = now; _used = 0; }
            if (api)
            {
                if (_fails.Count > 0) status = _fails.Dequeue();
                else if (_used >= _rateLimit) status = 429;
                else
                {
                    _used++;
                    var auth = ctx.Request.Headers.Authorization.ToString();
                    if (auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) && _access.TryGetValue(auth[7..].Trim(), out var t) && t.Expires > now) ctx.Items["user"] = t.User;
                    else status = 401;
                }
            }

            ctx.Response.Headers["X-Rate-Limit-Limit"] = _rateLimit.ToString();
            ctx.Response.Headers["X-Rate-Limit-Remaining"] = (status == 429 ? 0 : _rateLimit - _used).ToString();
            ctx.Response.Headers["X-Rate-Limit-Reset"] = (_windowStart + _rateWindow).ToString();
        }

        if (status == 0) { await next(ctx); return; }
        // The unread body of a refused request would otherwise be taken for the connection's next request.
        await ctx.Request.Body.CopyToAsync(Stream.Null);
        if (status == 401) ctx.Response.Headers.WWWAuthenticate = "Bearer realm=\"Veldalin\", error=\"invalid_token\", error_description=\"The access token is invalid or has expired\"";
        await Error(status, ReasonPhrases.GetReasonPhrase(status)).ExecuteAsync(ctx);
    }

    // Grants a code at once to the user named by login (or client_id), created on first sign-in.
    public IResult Authorize(HttpRequest r)
    {
        var q = r.Query;
        // Any client_id and any redirect_uri are taken as given; an OAuth 2.0 server checks the
        // client and that the redirect URI is one registered for it.
        if (q["response_type"] != "code" || string.IsNullOrEmpty(q["client_id"])) return Results.Json(new { error = "invalid_request" }, statusCode: 400);
        var login = string.IsNullOrEmpty(q["login"]) ? q["client_id"].ToString() : q["login"].ToString();
        var code = NewKey();
        lock (_gate)
        {
            if (!_users.TryGetValue(login, out var user)) _users[login] = user = new JsonObject { ["id"] = ++_nextId, ["login"] = login, ["name"] = login };
            _codes[code] = user;
        }

        var redirect = q["redirect_uri"].ToString();
        if (redirect.Length == 0) return Json(new JsonObject { ["code"] = code });
        var state = string.IsNullOrEmpty(q["state"]) ? "" : "&state=" + Uri.EscapeDataString(q["state"]!);
        return Results.Redirect(redirect + (redirect.Contains('?') ? '&' : '?') + "code=" + code + state);
    }

    public async Task<IResult> Token(HttpRequest r)
    {
        var p = await ReadParams(r);
        lock (_gate)
        {
            JsonObject? user = null;
            if (p.GetValueOrDefault("grant_type") == "authorization_code" && _codes.Remove(p.GetValueOrDefault("code") ?? "", out var u)) user = u;
            else if (p.GetValueOrDefault("grant_type") == "refresh_token" && _refresh.Remove(p.GetValueOrDefault("refresh_token") ?? "", out var old)) user = old.User;
            // A refused grant answers 401 here, where OAuth 2.0 answers invalid_grant with 400; no
            // client secret is asked for either.
            if (user == null) return Results.Json(new { error = "invalid_grant" }, statusCode: 401);
            string access = NewKey(), refresh = NewKey();
            _access[access] = (user, Now() + _expiresIn, refresh);
            _refresh[refresh] = (user, access);
            return Json(new JsonObject { ["access_token"] = access, ["token_type"] = "bearer", ["expires_in"] = _expiresIn, ["refresh_token"] = refresh, ["created_at"] = Now() });
        }
    }

    public async Task<IResult> Revoke(HttpRequest r)
    {
        var token = (await ReadParams(r)).GetValueOrDefault("token") ?? "";
        lock (_gate)
        {
            if (_access.Remove(token, out var a)) _refresh.Remove(a.Refresh);
            if (_refresh.Remove(token, out var f)) _access.Remove(f.Access);
        }

        return Json(new JsonObject());
    }

    // {"status":401|403|404|429,"count":N}: the next N /rest answers fail with that status.
    public async Task<IResult> Fail(HttpRequest r)
    {
        var b = await ReadBody(r) ?? new JsonObject();
        lock (_gate)
        {
            for (var i = 0; i < (Long(b["count"]) ?? 1); i++) _fails.Enqueue((int)(Long(b["status"]) ?? 500));
            return Json(new JsonObject { ["pending"] = _fails.Count });
        }
    }

    // {"expires_in":s} for new tokens, {"rate_limit":n,"rate_window":s} restarts the rate window.
    public async Task<IResult> Configure(HttpRequest r)
    {
        var b = await ReadBody(r) ?? new JsonObject();
        lock (_gate)
        {
            _expiresIn = Long(b["expires_in"]) ?? _expiresIn;
            if (b.ContainsKey("rate_limit") || b.ContainsKey("rate_window"))
            {
                _rateLimit = (int)(Long(b["rate_limit"]) ?? _rateLimit);
                _rateWindow = (int)(Long(b["rate_window"]) ?? _rateWindow);
                _windowStart = Now();
                _used = 0;
            }

            return Json(new JsonObject { ["expires_in"] = _expiresIn, ["rate_limit"] = _rateLimit, ["rate_window"] = _rateWindow });
        }
    }

    public async Task<IResult> PutSegment(HttpRequest r, string uuid, int n)
    {
        var bytes = await ReadBytes(r.Body);
        lock (_gate)
        {
            if (!_uploads.TryGetValue(uuid, out var u) || n < 0 || n >= u.Parts.Length) return Error(404, $"upload {uuid} has no segment {n}");
            u.Parts[n] = bytes;
        }

        r.HttpContext.Response.Headers.ETag = $"\"{Md5(bytes)}\"";
        return Results.Ok();
    }

    // Single (non-segmented) upload: multipart form with the upload's fields and a "file" part; completes it.
    public async Task<IResult> PostUpload(HttpRequest r, string uuid)
    {
        var file = (await r.ReadFormAsync()).Files.GetFile("file");
        if (file == null) return Error(400, "a file part is required");
        var bytes = await ReadBytes(file.OpenReadStream());
        lock (_gate)
        {
            if (!_uploads.TryGetValue(uuid, out var u) || u.Parts.Length != 1) return Error(404, $"upload {uuid} not found");
            u.Parts[0] = bytes;
            u.Upload["status"] = "completed";
        }

        return Results.NoContent();
    }

    public IResult Download(string versionId)
    {
        lock (_gate)
        {
            var version = List("file_versions").Find(v => Str(v["id"]) == versionId);
            var bytes = version == null ? null : Uploaded(Str(version["upload_uuid"]));
            return bytes == null ? Error(404, $"file version {versionId} not found") : Results.Bytes(bytes, "application/octet-stream");
        }
    }

    public async Task<IResult> PutBlob(HttpRequest r, string name)
    {
        var bytes = await ReadBytes(r.Body);
        lock (_gate) _blobs[name] = bytes;
        return Results.Ok();
    }

    public IResult GetBlob(string name)
    {
        lock (_gate) return _blobs.TryGetValue(name, out var b) ? Results.Bytes(b, "application/octet-stream") : Error(404, $"blob {name} not found");
    }

    public async Task<IResult> Rest(HttpContext ctx, string path)
    {
        var body = await ReadBody(ctx.Request);
        var q = ctx.Request.Query.Where(k => k.Key is not ("page" or "per_page")).ToDictionary(k => k.Key, k => k.Value.ToString());
        lock (_gate) return Handle(ctx, path.Trim('/'), q, body);
    }

    IResult Handle(HttpContext ctx, string path, Dictionary<string, string> q, JsonObject? body)
    {
        var method = ctx.Request.Method;
        var user = (JsonObject)ctx.Items["user"]!;
        if (path == "me") return Json(method is "PATCH" or "PUT" ? Merge(user, body) : user);
        if (path == "token") return Json(new JsonObject { ["token"] = ctx.Request.Headers.Authorization.ToString()[7..].Trim() });

        // The last segment is an id when it is numeric or a uuid: projects/{pid}/uploads/{uuid} -> collection projects/{pid}/uploads.
        var last = path[(path.LastIndexOf('/') + 1)..];
        var id = method != "POST" && last.Length < path.Length && (last.All(char.IsDigit) || Guid.TryParse(last, out _)) ? last : null;
        var coll = id == null ? path : path[..path.LastIndexOf('/')];
        var uploads = Regex.IsMatch(coll, @"^(projects|companies)/\d+/uploads$");
        var item = id == null ? null : List(coll).Find(i => Str(i["id"]) == id || Str(i["uuid"]) == id);
        if (id != null && item == null) return Error(404, $"{coll}/{id} not found");

        switch (method)
        {
            case "POST":
                if (uploads) return CreateUpload(ctx, coll, body ?? new JsonObject());
                if (coll == "files") return CreateFile(ctx, q, body ?? new JsonObject(), user);
                if (coll == "file_versions") return CreateVersion(ctx, q, body ?? new JsonObject(), user);
                return Json(Add(coll, q, body ?? new JsonObject()), 201);
            case "GET":
                if (item != null) return Json(coll == "files" ? FileView(item, q) : coll == "folders" ? FolderView(item, q) : item);
                if (coll == "folders")
                {
                    // The root folder: the project's stored folder without a parent.
                    var root = Matching(List(coll), q).FirstOrDefault(f => f["parent_id"] == null);
                    return root == null ? Error(404, "no root folder stored for this project") : Json(FolderView(root, q));
                }

                var document = Matching(Documents(coll), q).FirstOrDefault();
                if (document != null) return Json(document);
                var list = Matching(List(coll), q).ToList();
                if (coll == "settings/permissions") return Json(list.LastOrDefault() ?? new JsonObject { ["tools"] = new JsonArray() });
                return Page(ctx, list);
            case "PATCH" or "PUT":
                if (item != null) return uploads ? Complete(item, body) : Json(Merge(item, body));
                var existing = Matching(Documents(coll), q).FirstOrDefault();
                if (existing != null) return Json(Merge(existing, body));
                var created = Merge(Scoped(new JsonObject(), q), body);
                Documents(coll).Add(created);
                return Json(created);
            case "DELETE":
                if (item != null) List(coll).Remove(item);
                else
                {
                    var gone = Matching(List(coll), q).Concat(Matching(Documents(coll), q)).ToHashSet();
                    List(coll).RemoveAll(gone.Contains);
                    Documents(coll).RemoveAll(gone.Contains);
                }

                return Results.NoContent();
            default:
                return Error(405, $"{method} is not supported");
        }
    }

    IResult CreateUpload(HttpContext ctx, string coll, JsonObject body)
    {
        var uuid = NewKey();
        var url = $"{ctx.Request.Scheme}://{ctx.Request.Host}/_storage/uploads/{uuid}";
        var digests = (body["segments"] ?? body["segment_digests"]) as JsonArray;
        body["uuid"] = uuid;
        body["status"] = "ready";
        if (digests != null)
        {
            body["segments"] = new JsonArray(digests.Select((d, n) =>
            {
                var segment = d is JsonObject o ? (JsonObject)o.DeepClone() : new JsonObject();
                segment["url"] = $"{url}/{n}";
                segment["headers"] = new JsonObject { ["Content-Type"] = "application/octet-stream" };
                return (JsonNode?)segment;
            }).ToArray());
            body.Remove("segment_digests");
        }
        else
        {
            body["url"] = url;
            body["fields"] = new JsonObject();
        }

        _uploads[uuid] = (body, new byte[]?[digests?.Count ?? 1]);
        List(coll).Add(body);
        return Json(body, 201);
    }

    // PATCH (or the older PUT) of an upload: every segment must have arrived; etags/md5s, when sent, must match.
    IResult Complete(JsonObject upload, JsonObject? body)
    {
        var parts = _uploads[Str(upload["uuid"])!].Parts;
        var missing = Array.FindIndex(parts, p => p == null);
        if (missing >= 0) return Error(422, $"segment {missing} was not uploaded");
        var tags = (body?["segments"] ?? body?["segment_md5s"]) as JsonArray ?? new JsonArray();
        for (var i = 0; i < tags.Count; i++)
        {
            var tag = tags[i] is JsonObject t ? Str(t["etag"] ?? t["md5"])?.Trim('"') : null;
            if (i >= parts.Length || !string.Equals(tag, Md5(parts[i]!), StringComparison.OrdinalIgnoreCase)) return Error(422, $"segment {i} etag does not match");
        }

        upload["status"] = "completed";
        return Json(upload);
    }

    IResult CreateFile(HttpContext ctx, Dictionary<string, string> q, JsonObject body, JsonObject user)
    {
        var uuid = Str(body["upload_uuid"]);
        if (uuid != null && Uploaded(uuid) == null) return Error(422, $"upload {uuid} is not completed");
        var file = Add("files", q, body);
        if (uuid != null) AddVersion(ctx, file, q, new JsonObject { ["upload_uuid"] = uuid }, user);
        return Json(FileView(file, q), 201);
    }

    IResult CreateVersion(HttpContext ctx, Dictionary<string, string> q, JsonObject body, JsonObject user)
    {
        var fileId = q.GetValueOrDefault("file_id") ?? Str(body["file_id"]);
        var file = List("files").Find(f => Str(f["id"]) == fileId);
        if (file == null) return Error(404, $"files/{fileId} not found");
        var uuid = Str(body["upload_uuid"]);
        if (Uploaded(uuid) == null) return Error(422, $"upload {uuid} is not completed");
        return Json(AddVersion(ctx, file, q, body, user), 201);
    }

    JsonObject AddVersion(HttpContext ctx, JsonObject file, Dictionary<string, string> q, JsonObject body, JsonObject user)
    {
        body["file_id"] = file["id"]!.DeepClone();
        body["number"] = Versions(file).Select(v => Long(v["number"]) ?? 0).DefaultIfEmpty().Max() + 1;
        body["size"] = Uploaded(Str(body["upload_uuid"]))!.Length;
        body["created_at"] = DateTime.UtcNow.ToString("o");
        body["created_by"] = user.DeepClone();
        var version = Add("file_versions", q, body);
        version["url"] = $"{ctx.Request.Scheme}://{ctx.Request.Host}/_storage/files/{version["id"]}";
        return version;
    }

    // A file with its versions, newest first (only the newest with show_latest_version_only).
    JsonObject FileView(JsonObject file, Dictionary<string, string> q)
    {
        var view = (JsonObject)file.DeepClone();
        var versions = Versions(file).OrderByDescending(v => Long(v["number"])).Take(Flag(q, "show_latest_version_only") ? 1 : int.MaxValue).ToList();
        view["file_versions"] = new JsonArray(versions.Select(v => v.DeepClone()).ToArray());
        if (versions.Count > 0) view["size"] = versions[0]["size"]!.DeepClone();
        return view;
    }

    // A folder with its child folders and files (stored objects whose parent_id is the folder's id).
    JsonObject FolderView(JsonObject folder, Dictionary<string, string> q)
    {
        var view = (JsonObject)folder.DeepClone();
        var id = Str(folder["id"]);
        if (!Flag(q, "exclude_folders")) view["folders"] = new JsonArray(List("folders").Where(f => Str(f["parent_id"]) == id).Select(f => f.DeepClone()).ToArray());
        if (!Flag(q, "exclude_files")) view["files"] = new JsonArray(List("files").Where(f => Str(f["parent_id"]) == id).Select(f => (JsonNode?)FileView(f, new())).ToArray());
        return view;
    }

    IResult Page(HttpContext ctx, List<JsonObject> list)
    {
        var q = ctx.Request.Query;
        var page = int.TryParse(q["page"], out var p) && p > 0 ? p : 1;
        var perPage = int.TryParse(q["per_page"], out var n) && n > 0 ? n : 100;
        ctx.Response.Headers["Total"] = list.Count.ToString();
        ctx.Response.Headers["Per-Page"] = perPage.ToString();
        return Json(new JsonArray(list.Skip((page - 1) * perPage).Take(perPage).Select(i => i.DeepClone()).ToArray()));
    }

    JsonObject Add(string coll, Dictionary<string, string> q, JsonObject o)
    {
        Scoped(o, q);
        if (Long(o["id"]) is long given and > 0) _nextId = Math.Max(_nextId, given);
        else o["id"] = ++_nextId;
        List(coll).Add(o);
        return o;
    }

    // Echoes scope query parameters (project_id, company_id, file_id, ...) into the object when absent.
    static JsonObject Scoped(JsonObject o, Dictionary<string, string> q)
    {
        foreach (var (k, v) in q)
        {
            if (k.EndsWith("_id") && !o.ContainsKey(k)) o[k] = long.TryParse(v, out var n) ? JsonValue.Create(n) : JsonValue.Create(v);
        }

        return o;
    }

    // Objects whose fields agree with every query parameter they carry.
    static IEnumerable<JsonObject> Matching(IEnumerable<JsonObject> items, Dictionary<string, string> q) =>
        items.Where(i => q.All(p => !i.ContainsKey(p.Key) || string.Equals(Str(i[p.Key]), p.Value, StringComparison.OrdinalIgnoreCase)));

    static JsonObject Merge(JsonObject target, JsonObject? body)
    {
        foreach (var (k, v) in body?.ToList() ?? [])
        {
            if (k != "id") target[k] = v?.DeepClone();
        }

        return target;
    }

    IEnumerable<JsonObject> Versions(JsonObject file) => List("file_versions").Where(v => Str(v["file_id"]) == Str(file["id"]));

    byte[]? Uploaded(string? uuid) =>
        uuid != null && _uploads.TryGetValue(uuid, out var u) && Str(u.Upload["status"]) == "completed" ? u.Parts.SelectMany(p => p!).ToArray() : null;

    List<JsonObject> List(string coll) => _items.TryGetValue(coll, out var l) ? l : _items[coll] = new List<JsonObject>();

    List<JsonObject> Documents(string coll) => _documents.TryGetValue(coll, out var l) ? l : _documents[coll] = new List<JsonObject>();

    // JSON bodies; a single-key object wrapping an object ({"file":{...}}) gives the inner object. Form bodies
    // ("file[name]"=...) become nested objects, and a form file part becomes a completed upload ("file[upload_uuid]").
    async Task<JsonObject?> ReadBody(HttpRequest r)
    {
        JsonNode? node;
        if (r.HasFormContentType)
        {
            var form = await r.ReadFormAsync();
            var o = new JsonObject();
            foreach (var f in form) PutField(o, f.Key, f.Value.ToString());
            foreach (var file in form.Files)
            {
                var uuid = NewKey();
                var bytes = await ReadBytes(file.OpenReadStream());
                lock (_gate) _uploads[uuid] = (new JsonObject { ["uuid"] = uuid, ["status"] = "completed" }, [bytes]);
                PutField(o, file.Name.Contains('[') ? file.Name[..file.Name.IndexOf('[')] + "[upload_uuid]" : "upload_uuid", uuid);
            }

            node = o;
        }
        else
        {
            var text = await new StreamReader(r.Body).ReadToEndAsync();
            node = string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
        }

        if (node is JsonObject w && w.Count == 1 && w.First().Value is JsonObject inner) node = inner.DeepClone();
        return node == null ? null : node as JsonObject ?? new JsonObject { ["data"] = node };
    }

    async Task<Dictionary<string, string>> ReadParams(HttpRequest r) =>
        r.HasFormContentType
            ? (await r.ReadFormAsync()).ToDictionary(k => k.Key, k => k.Value.ToString())
            : (await ReadBody(r))?.ToDictionary(k => k.Key, k => Str(k.Value) ?? "") ?? new Dictionary<string, string>();

    static void PutField(JsonObject o, string key, string value)
    {
        var m = Regex.Match(key, @"^(\w+)\[(\w+)\]$");
        if (!m.Success) { o[key] = value; return; }
        if (o[m.Groups[1].Value] is not JsonObject inner) o[m.Groups[1].Value] = inner = new JsonObject();
        inner[m.Groups[2].Value] = value;
    }

    static async Task<byte[]> ReadBytes(Stream s)
    {
        using var m = new MemoryStream();
        await s.CopyToAsync(m);
        return m.ToArray();
    }

    // Error body: {"message","code"} (what the SDK's Error reads) plus the same in an "errors" array (WebErrors).
    static IResult Error(int status, string message)
    {
        JsonObject Entry() => new() { ["message"] = message, ["code"] = status.ToString() };
        var body = Entry();
        body["errors"] = new JsonArray(Entry());
        return Json(body, status);
    }

    static IResult Json(JsonNode node, int status = 200) => Results.Text(node.ToJsonString(), "application/json", Encoding.UTF8, status);

    static string? Str(JsonNode? n) => n is JsonValue v && v.TryGetValue<string>(out var s) ? s : n?.ToJsonString();

    static long? Long(JsonNode? n) => long.TryParse(Str(n), out var v) ? v : null;

    static bool Flag(Dictionary<string, string> q, string name) => string.Equals(q.GetValueOrDefault(name), "true", StringComparison.OrdinalIgnoreCase);

    static string Md5(byte[] bytes) => Convert.ToHexStringLower(MD5.HashData(bytes));

    static string NewKey() => Guid.NewGuid().ToString("N");

    static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
}
