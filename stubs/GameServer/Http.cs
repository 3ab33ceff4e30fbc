// Stand-in for the game's server (stubs/GameServer): its HTTP side (HttpListener on 127.0.0.1) under
// /api/game/: initialize (API token), auth/register, auth/forgot_password, version_cfg, dealer_cfg; and /geo,
// the country look-up the client makes at ipinfo.io (country per client address, from the data file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace GameServer;

public partial class Server
{
    HttpListener http;
    Thread httpThread;
    /// <summary>API tokens handed out by initialize.</summary>
    public readonly HashSet<string> Tokens = new();
    /// <summary>Country per client address (from data.json countries.by_address); tests may change it.</summary>
    public readonly Dictionary<string, string> Countries = new();
    public string DefaultCountry = "VN";
    /// <summary>SMS a real server would send (forgot password): (mobile, text).</summary>
    public readonly List<(string mobile, string text)> SentSms = new();

    void StartHttp(int port)
    {
        var countries = Data.Section("countries");
        DefaultCountry = countries.Str("default") ?? "VN";
        if (countries.ValueKind == JsonValueKind.Object && countries.TryGetProperty("by_address", out var by))
            foreach (var p in by.EnumerateObject()) Countries[p.Name] = p.Value.GetString();
        http = new HttpListener();
        http.Prefixes.Add($"http://127.0.0.1:{port}/");
        http.Prefixes.Add($"http://localhost:{port}/");
        http.Start();
        httpThread = new Thread(HttpLoop) { IsBackground = true, Name = "gs-http" };
        httpThread.Start();
    }

    void StopHttp()
    {
        try { http?.Stop(); http?.Close(); } catch { }
    }

    void HttpLoop()
    {
        while (running && http.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = http.GetContext(); }
            catch { break; }
            ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
        }
    }

    void Serve(HttpListenerContext ctx)
    {
        int code = 200;
        object body;
        try
        {
            var req = ctx.Request;
            string path = req.Url.AbsolutePath.TrimEnd('/');
            var form = ReadForm(req);
            string token = req.Headers["token"];
            string address = req.RemoteEndPoint?.Address.ToString() ?? "";
            if (Verbose) Trace($"http {req.HttpMethod} {path} {string.Join("&", form.Select(kv => kv.Key + "=" + kv.Value))}");
            lock (Gate)
                body = path switch
                {
                    "/geo" => Geo(address),
                    "/api/game/initialize" => Initialize(form),
                    "/api/game/auth/register" => Register(form, token),
                    "/api/game/auth/forgot_password" => ForgotPassword(form, token),
                    "/api/game/version_cfg" => new { status = 0, data = Data.Section("version_cfg") },
                    "/api/game/dealer_cfg" => Tokens.Contains(token ?? "") ? new { status = 0, data = (object)Data.Section("dealers") } : new { status = 2, data = (object)null },
                    _ => null,
                };
            if (body == null) { code = 404; body = new { status = 404, message = "not found" }; }
        }
        catch (Exception e)
        {
            Trace("http failed: " + e);
            code = 500;
            body = new { status = 500, message = e.Message };
        }
        try
        {
            var bytes = JsonSerializer.SerializeToUtf8Bytes(body, body.GetType(), new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
            ctx.Response.StatusCode = code;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
        catch { }
    }

    static Dictionary<string, string> ReadForm(HttpListenerRequest req)
    {
        var d = new Dictionary<string, string>();
        foreach (var k in req.QueryString.AllKeys) if (k != null) d[k] = req.QueryString[k];
        if (!req.HasEntityBody) return d;
        string text;
        using (var sr = new StreamReader(req.InputStream, Encoding.UTF8)) text = sr.ReadToEnd();
        if ((req.ContentType ?? "").Contains("multipart/form-data"))
        {
            // multipart: name="x"\r\n\r\nvalue
            var boundary = "--" + req.ContentType.Split("boundary=").Last().Trim('"');
            foreach (var part in text.Split(boundary))
            {
                int n = part.IndexOf("name=\""), e = part.IndexOf("\r\n\r\n");
                if (n < 0 || e < 0) continue;
                string name = part.Substring(n + 6, part.IndexOf('"', n + 6) - n - 6);
                d[name] = part.Substring(e + 4).TrimEnd('\r', '\n', '-');
            }
            return d;
        }
        foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int i = pair.IndexOf('=');
            string k = WebUtility.UrlDecode(i < 0 ? pair : pair[..i]), v = i < 0 ? "" : WebUtility.UrlDecode(pair[(i + 1)..]);
            d[k] = v;
        }
        return d;
    }

    object Geo(string address)
    {
        string country = Countries.TryGetValue(address, out var c) ? c : DefaultCountry;
        // Unlike ipinfo.io, which looks the address up, this stub takes the country only from the
        // Countries table or DefaultCountry, always leaves loc empty, and fills city only for VN.
        return new { ip = address, country, city = country == "VN" ? "Hanoi" : "", loc = "" };
    }

    object Initialize(Dictionary<string, string> form)
    {
        form.TryGetValue("api_key", out var key);
        form.TryGetValue("api_secret", out var secret);
        if (!Data.api_keys.Any(k => k.key == key && k.secret == secret)) return new { status = 1, message = "invalid api key" };
        var token = Guid.NewGuid().ToString("N");
        Tokens.Add(token);
        return new { status = 0, data = token };
    }

    object Register(Dictionary<string, string> form, string token)
    {
        if (!Tokens.Contains(token ?? "")) return new { status = 2, message = "invalid token" };
        string user = form.GetValueOrDefault("username") ?? "", pass = form.GetValueOrDefault("password") ?? "";
        string mobile = form.GetValueOrDefault("mobile") ?? "", device = form.GetValueOrDefault("device_uuid") ?? "";
        int status = user.Length == 0 || pass.Length == 0 ? RC.AUTH_ERROR
            : user.Length < 4 || user.Length > 25 || !user.All(ch => ch < 128 && char.IsLetterOrDigit(ch)) ? RC.BAD_USERNAME
            : pass.Length < 4 || pass.Length > 12 ? RC.PASSWORD_LENGTH
            : string.Equals(pass, user, StringComparison.OrdinalIgnoreCase) ? RC.PASSWORD_IS_USERNAME
            : FindUser(user) != null ? RC.USER_EXISTS
            : mobile.Length > 0 && (mobile.Length < 9 || mobile.Length > 12 || !mobile.All(char.IsDigit)) ? RC.AUTH_ERROR
            : 0;
        int onDevice = device.Length == 0 ? 0 : Users.Values.Count(u => u.DeviceId == device && !string.IsNullOrEmpty(u.Password));
        if (status == 0 && device.Length > 0 && onDevice >= Data.max_accounts_per_device) status = RC.TOO_MANY_ACCOUNTS;
        if (status != 0) return new { status, message = "register refused" };
        var u = CreateUser(user, pass, user);
        u.Mobile = mobile;
        u.DeviceId = device.Length > 0 ? device : null;
        u.PromoEligible = onDevice == 0;
        return new { status = 0, data = onDevice + 1 };
    }

    object ForgotPassword(Dictionary<string, string> form, string token)
    {
        if (!Tokens.Contains(token ?? "")) return new { status = 2 };
        var u = FindUser(form.GetValueOrDefault("username") ?? "");
        string mobile = (form.GetValueOrDefault("mobile") ?? "").TrimStart('0');
        if (u == null) return new { status = RC.USER_NOT_FOUND };
        if (string.IsNullOrEmpty(u.Mobile)) return new { status = RC.NO_MOBILE };
        if (u.Mobile.TrimStart('0') != mobile) return new { status = RC.WRONG_MOBILE };
        SentSms.Add((u.Mobile, $"Mat khau cua tai khoan {u.UserName} la: {u.Password}"));
        Trace($"forgot password: SMS to {u.Mobile} for {u.UserName}");
        return new { status = 0 };
    }
}
