// Stand-in for the company sync back end (the maker's sign-in and sync job service), NOT the real service.
// This file: the HTTP side, an HttpListener on 127.0.0.1 only, written from the callers in
// com.belterel.mobilesync.davconnector Authenticator/AuthWorker.cs and AuthManager.cs (RestSharp 106 + Newtonsoft.Json). Routes (case-insensitive):
//   POST authentication/login                  body {"Username","Password"} -> 200 {"Token","Role":3,"Expiration"}, 401
//   GET  api/sync/byCompany/{id}               -> 200 [Job...] of that company ([] if unknown)
//   GET  api/sync/byServiceGroup/{group}       -> 200 [Job...] of every company of that group ([] if none)
//   POST api/company/{id}/updateSyncVersion/{v}                         -> 200, 404 unknown company
//   POST api/user/{id}/updateSyncToken?addressSyncToken=N&calendarSyncToken=N (one or both) -> 200, 400, 404
//   POST api/user/{id}/updateSyncStamp?syncStamp=yyyy-MM-dd HH:mm:ss (UTC; ISO 8601 too)   -> 200, 400, 404
// A POST needs Content-Length or chunked (curl: -d ""), else 411 and no change.
// All but login need "Authorization: Bearer {token}" of a login of this process that has not expired, else 401.
// Other paths 404, other verbs 405. A Job is {Server, DbUser, DbPassword, Database, SyncVersion, Users:[{Id,
// CompanyId, Username, Email, BaikalAccount, Password, IsActive, LastChange, UserRole, AddressSyncToken,
// CalendarSyncToken}]}, the names of com.belterel.mobilesync.artifacts.Models.Job/SyncUser.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CompanyService
{
    public sealed class CompanyServiceStandIn : IDisposable
    {
        private readonly object gate = new object();
        private readonly ConcurrentDictionary<string, (string user, DateTime expires)> tokens =
            new ConcurrentDictionary<string, (string, DateTime)>(StringComparer.Ordinal);
        private readonly HttpListener listener = new HttpListener();
        private readonly Thread acceptLoop;

        public int Port { get; }
        public string Url => "http://127.0.0.1:" + Port.ToString(CultureInfo.InvariantCulture);
        public string DataFilePath { get; }
        /// <summary>How long a login token is valid; the default is one hour.</summary>
        public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromHours(1);
        /// <summary>Gets one line per request when set (method, path, status).</summary>
        public Action<string> Log { get; set; }

        private CompanyServiceStandIn(int port, string dataFile)
        {
            Port = port;
            DataFilePath = Path.GetFullPath(dataFile);
            DataFile.Load(DataFilePath); // fail early on a missing or broken file
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            acceptLoop = new Thread(Accept) { IsBackground = true, Name = "CompanyService stand-in" };
            acceptLoop.Start();
        }

        /// <summary>Starts the server on 127.0.0.1:port (0 = a free port) serving the given data file.</summary>
        public static CompanyServiceStandIn Start(int port, string dataFile)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            return new CompanyServiceStandIn(port, dataFile);
        }

        /// <summary>The data file as it is now, with everything reported so far.</summary>
        public string ReadData()
        {
            lock (gate) return File.ReadAllText(DataFilePath);
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
            acceptLoop.Join(2000);
        }

        private void Accept()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; } // stopped
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            int status; string body;
            try { (status, body) = Route(request); }
            catch (Exception e) { (status, body) = Error(500, e.Message); }
            try
            {
                var response = context.Response;
                response.StatusCode = status;
                if (status == 401) response.AddHeader("WWW-Authenticate", "Bearer");
                var bytes = Encoding.UTF8.GetBytes(body ?? "");
                if (bytes.Length > 0) response.ContentType = "application/json; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (Exception) { } // client went away
            Log?.Invoke($"{request.HttpMethod} {request.RawUrl} -> {status}");
        }

        private (int, string) Route(HttpListenerRequest request)
        {
            var s = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            bool Is(params string[] p) => s.Length == p.Length && p.Select((x, i) => x == null
                || string.Equals(x, s[i], StringComparison.OrdinalIgnoreCase)).All(b => b);
            var query = ParseQuery(request.Url.Query);
            (string verb, Func<(int, string)> run) R(string v, Func<(int, string)> f) => (v, f);
            var route = Is("authentication", "login") ? R("POST", () => Login(request))
                : Is("api", "sync", "byCompany", null) ? R("GET", () => Jobs(c => c.Id.ToString(CultureInfo.InvariantCulture) == s[3]))
                : Is("api", "sync", "byServiceGroup", null) ? R("GET", () => Jobs(c => (c.ServiceGroup ?? "") == s[3]))
                : Is("api", "company", null, "updateSyncVersion", null) ? R("POST", () => UpdateSyncVersion(s[2], s[4]))
                : Is("api", "user", null, "updateSyncToken") ? R("POST", () => UpdateSyncToken(s[2], query))
                : Is("api", "user", null, "updateSyncStamp") ? R("POST", () => UpdateSyncStamp(s[2], query))
                : R(null, null);
            if (route.run == null) return Error(404, "no such endpoint: " + request.Url.AbsolutePath);
            if (route.verb != request.HttpMethod) return Error(405, request.HttpMethod + " is not allowed on " + request.Url.AbsolutePath);
            // Mono's HttpListener has already answered 411 to such a POST but still hands it on: change nothing
            if (route.verb == "POST" && request.Headers["Content-Length"] == null && request.Headers["Transfer-Encoding"] == null)
                return Error(411, "Content-Length required");
            if (!Is("authentication", "login") && !Authorised(request)) return Error(401, "missing or invalid bearer token");
            return route.run();
        }

        private (int, string) Login(HttpListenerRequest request)
        {
            JObject body;
            try { using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = JObject.Parse(reader.ReadToEnd()); }
            catch (JsonException) { return Error(400, "the body must be a JSON object {Username, Password}"); }
            string user = (string)body.GetValue("Username", StringComparison.OrdinalIgnoreCase);
            string password = (string)body.GetValue("Password", StringComparison.OrdinalIgnoreCase);
            lock (gate)
                if (user == null || !DataFile.Load(DataFilePath).ApiUsers.Any(u => u.Username == user && u.Password == password)) return Error(401, "wrong username or password");

            string token = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            var expires = DateTime.UtcNow.Add(TokenLifetime);
            tokens[token] = (user, expires);
            return (200, DataFile.ToJson(new { Token = token, Role = 3 /* ERole.Service */, Expiration = expires }));
        }

        private bool Authorised(HttpListenerRequest request)
        {
            string auth = request.Headers["Authorization"];
            if (auth == null || !auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return false;
            return tokens.TryGetValue(auth.Substring(7).Trim(), out var t) && t.expires > DateTime.UtcNow;
        }

        private (int, string) Jobs(Func<Company, bool> which)
        {
            DataFile data;
            lock (gate) data = DataFile.Load(DataFilePath);
            var jobs = data.Companies.Where(which).SelectMany(c => c.Jobs.Select(j => new
            {
                j.Server, j.DbUser, j.DbPassword, j.Database, c.SyncVersion,
                Users = j.Users.Select(u => new
                {
                    u.Id, CompanyId = c.Id, u.Username, u.Email, u.BaikalAccount, u.Password, u.IsActive,
                    u.LastChange, u.UserRole, u.AddressSyncToken, u.CalendarSyncToken
                })
            }));
            return (200, DataFile.ToJson(jobs));
        }

        private (int, string) UpdateSyncVersion(string companyId, string version)
        {
            if (string.IsNullOrEmpty(version)) return Error(400, "empty version");
            return Change(data => data.Companies.FirstOrDefault(c => c.Id.ToString(CultureInfo.InvariantCulture) == companyId),
                          company => company.SyncVersion = version, "company " + companyId);
        }

        private (int, string) UpdateSyncToken(string userId, Dictionary<string, string> query)
        {
            var given = new Dictionary<string, int>();
            foreach (var name in new[] { "addressSyncToken", "calendarSyncToken" })
                if (query.TryGetValue(name, out var text))
                    if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n)) given[name] = n;
                    else return Error(400, $"{name} must be an integer, not '{text}'");
            if (given.Count == 0) return Error(400, "give addressSyncToken and/or calendarSyncToken");
            return Change(data => FindUser(data, userId), user =>
            {
                if (given.TryGetValue("addressSyncToken", out int a)) user.AddressSyncToken = a;
                if (given.TryGetValue("calendarSyncToken", out int c)) user.CalendarSyncToken = c;
            }, "user " + userId);
        }

        private (int, string) UpdateSyncStamp(string userId, Dictionary<string, string> query)
        {
            var formats = new[] { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd'T'HH:mm:ss", "yyyy-MM-dd'T'HH:mm:ss.FFFFFFFK", "yyyy-MM-dd'T'HH:mm:ssK" };
            if (!query.TryGetValue("syncStamp", out var text) || !DateTime.TryParseExact(text, formats, CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var stamp))
                return Error(400, "give syncStamp=yyyy-MM-dd HH:mm:ss (UTC)");
            return Change(data => FindUser(data, userId), user => user.LastChange = stamp, "user " + userId);
        }

        private static UserEntry FindUser(DataFile data, string userId) =>
            data.Companies.SelectMany(c => c.Jobs).SelectMany(j => j.Users)
                .FirstOrDefault(u => u.Id.ToString(CultureInfo.InvariantCulture) == userId);

        /// <summary>Loads the file, changes one entry and writes the file back; 404 if there is no such entry.</summary>
        private (int, string) Change<T>(Func<DataFile, T> find, Action<T> change, string what) where T : class
        {
            lock (gate)
            {
                var data = DataFile.Load(DataFilePath);
                var entry = find(data);
                if (entry == null) return Error(404, "unknown " + what);
                change(entry);
                data.Save(DataFilePath);
                return (200, "");
            }
        }

        private static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var part in (query ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                string Dec(string x) => Uri.UnescapeDataString(x.Replace('+', ' '));
                result[Dec(eq < 0 ? part : part.Substring(0, eq))] = eq < 0 ? "" : Dec(part.Substring(eq + 1));
            }
            return result;
        }

        private static (int, string) Error(int status, string message) => (status, DataFile.ToJson(new { Message = message }));
    }
}
