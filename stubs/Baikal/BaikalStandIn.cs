// Stand-in for the Baikal CardDAV/CalDAV server (PHP), NOT the real product. This file: the HTTP side, an
// HttpListener on 127.0.0.1 only, written from the public protocols: WebDAV (RFC 4918), CardDAV (RFC 6352),
// CalDAV (RFC 4791) and sync-collection (RFC 6578). Layout:
//   {Url}/dav.php/addressbooks/{account}/BELTEREL/{name}   and   {Url}/dav.php/calendars/{account}/BELTEREL/{name}
// Basic auth; an account sees only its own collections, which are made on first use.
// Methods: OPTIONS, GET/HEAD, PUT (If-Match / If-None-Match -> 412), DELETE, PROPFIND (depth 0/1),
// REPORT sync-collection. Sync tokens are plain integers; a token ending in an integer is accepted too.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace Baikal
{
    public sealed class BaikalStandIn : IDisposable
    {
        public const string CollectionName = "BELTEREL";
        private static readonly XNamespace D = "DAV:", Card = "urn:ietf:params:xml:ns:carddav",
            Cal = "urn:ietf:params:xml:ns:caldav", CS = "http://calendarserver.org/ns/";

        private readonly object gate = new object();
        private readonly Dictionary<string, string> accounts = new Dictionary<string, string>(StringComparer.Ordinal);
        private readonly Dictionary<string, Collection> collections = new Dictionary<string, Collection>(StringComparer.Ordinal);
        private readonly HttpListener listener = new HttpListener();
        private readonly Thread acceptLoop;

        public int Port { get; }
        public string Url => "http://127.0.0.1:" + Port.ToString(CultureInfo.InvariantCulture);
        public string StoreDir { get; }
        /// <summary>Gets one line per request when set (method, path, status).</summary>
        public Action<string> Log { get; set; }

        private BaikalStandIn(int port, string storeDir)
        {
            Port = port;
            StoreDir = Path.GetFullPath(storeDir);
            Directory.CreateDirectory(StoreDir);
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            acceptLoop = new Thread(Accept) { IsBackground = true, Name = "Baikal stand-in" };
            acceptLoop.Start();
        }

        /// <summary>Starts the server on 127.0.0.1:port (0 = a free port) with its store in storeDir.</summary>
        public static BaikalStandIn Start(int port, string storeDir, params (string user, string password)[] accounts)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var server = new BaikalStandIn(port, storeDir);
            foreach (var a in accounts ?? new (string, string)[0]) server.AddAccount(a.user, a.password);
            return server;
        }

        public void AddAccount(string user, string password)
        {
            if (string.IsNullOrEmpty(user) || !Collection.IsValidName(user)) throw new ArgumentException("bad account name: " + user);
            lock (gate) accounts[user] = password ?? "";
        }

        // ---- helpers for tests: the store as a phone would see or change it (collection = "addressbooks" | "calendars") ----

        /// <summary>Name -> body of every resource of the collection.</summary>
        public IReadOnlyDictionary<string, string> Resources(string account, string collection)
        {
            lock (gate)
            {
                var c = Open(account, collection);
                return c.Items.Keys.ToDictionary(n => n, n => Encoding.UTF8.GetString(c.Read(n)), StringComparer.Ordinal);
            }
        }

        /// <summary>ETag of a resource, or null.</summary>
        public string Etag(string account, string collection, string name)
        {
            lock (gate) return Open(account, collection).Items.TryGetValue(name, out var i) ? i.Etag : null;
        }

        /// <summary>Current sync token of the collection.</summary>
        public int SyncToken(string account, string collection)
        {
            lock (gate) return Open(account, collection).Token;
        }

        /// <summary>Stores a resource as a phone's PUT would; returns its new ETag.</summary>
        public string PutResource(string account, string collection, string name, string body)
        {
            if (!Collection.IsValidName(name)) throw new ArgumentException("bad resource name: " + name);
            lock (gate) return Open(account, collection).Put(name, Encoding.UTF8.GetBytes(body ?? ""));
        }

        /// <summary>Deletes a resource as a phone's DELETE would; false if it did not exist.</summary>
        public bool DeleteResource(string account, string collection, string name)
        {
            lock (gate) return Open(account, collection).Delete(name);
        }

        private Collection Open(string account, string kind)
        {
            if (kind != "addressbooks" && kind != "calendars") throw new ArgumentException("collection must be addressbooks or calendars");
            if (!accounts.ContainsKey(account ?? "")) throw new ArgumentException("unknown account: " + account);
            string key = account + "/" + kind;
            if (!collections.TryGetValue(key, out var c))
                collections[key] = c = new Collection(Path.Combine(StoreDir, account, kind, CollectionName), kind == "addressbooks");
            return c;
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
            acceptLoop.Join(2000);
        }

        // ---- HTTP ----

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

        private sealed class Reply
        {
            public int Status = 200;
            public byte[] Body;
            public string ContentType;
            public readonly Dictionary<string, string> Headers = new Dictionary<string, string>();
        }

        private void Handle(HttpListenerContext context)
        {
            var req = context.Request;
            Reply reply;
            try
            {
                byte[] body;
                using (var ms = new MemoryStream()) { req.InputStream.CopyTo(ms); body = ms.ToArray(); }
                lock (gate) reply = Route(req, body);
            }
            catch (Exception e)
            {
                reply = Text(500, e.GetType().Name + ": " + e.Message);
            }
            Log?.Invoke($"{req.HttpMethod} {req.Url.AbsolutePath} -> {reply.Status}");
            var res = context.Response;
            try
            {
                res.StatusCode = reply.Status;
                foreach (var h in reply.Headers) res.AddHeader(h.Key, h.Value);
                if (reply.ContentType != null) res.ContentType = reply.ContentType;
                byte[] bytes = req.HttpMethod == "HEAD" ? new byte[0] : reply.Body ?? new byte[0];
                res.ContentLength64 = bytes.Length;
                if (bytes.Length > 0) res.OutputStream.Write(bytes, 0, bytes.Length);
                res.Close();
            }
            catch (Exception) { try { res.Abort(); } catch (Exception) { } }
        }

        private Reply Route(HttpListenerRequest req, byte[] body)
        {
            string method = req.HttpMethod.ToUpperInvariant();
            if (method == "OPTIONS")
            {
                var r = new Reply();
                r.Headers["DAV"] = "1, 3, addressbook, calendar-access";
                r.Headers["Allow"] = "OPTIONS, GET, HEAD, PUT, DELETE, PROPFIND, REPORT";
                return r;
            }
            string user = BasicUser(req);
            if (user == null)
            {
                var r = Text(401, "Authentication required");
                r.Headers["WWW-Authenticate"] = "Basic realm=\"BaikalDAV\"";
                return r;
            }
            // dav.php / {addressbooks|calendars} / {account} / BELTEREL [/ {name}]
            var seg = req.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            if (seg.Length < 4 || seg.Length > 5 || seg[0] != "dav.php" || (seg[1] != "addressbooks" && seg[1] != "calendars"))
                return Text(404, "Not found");
            if (seg[2] != user) return Text(403, "Account " + user + " may not access " + seg[2]);
            if (seg[3] != CollectionName) return Text(404, "No such collection");
            var c = Open(user, seg[1]);
            string collectionHref = $"/dav.php/{seg[1]}/{Uri.EscapeDataString(user)}/{CollectionName}/";

            if (seg.Length == 4)
            {
                if (method == "PROPFIND") return Propfind(c, collectionHref, null, req.Headers["Depth"], body);
                if (method == "REPORT") return Report(c, collectionHref, body);
                return Text(405, "Method not allowed on a collection");
            }
            string name = seg[4];
            if (!Collection.IsValidName(name)) return Text(403, "Bad resource name");
            c.Items.TryGetValue(name, out var item);
            switch (method)
            {
                case "GET":
                case "HEAD":
                    if (item == null) return Text(404, "Not found");
                    var g = new Reply { Body = c.Read(name), ContentType = c.ContentType };
                    g.Headers["ETag"] = item.Etag;
                    g.Headers["Last-Modified"] = item.Modified.ToString("r", CultureInfo.InvariantCulture);
                    return g;
                case "PUT":
                    if (!Preconditions(req, item)) return Text(412, "Precondition failed");
                    var p = new Reply { Status = item == null ? 201 : 204 };
                    p.Headers["ETag"] = c.Put(name, body);
                    return p;
                case "DELETE":
                    if (item == null) return Text(404, "Not found");
                    if (!Preconditions(req, item)) return Text(412, "Precondition failed");
                    c.Delete(name);
                    return new Reply { Status = 204 };
                case "PROPFIND":
                    return item == null ? Text(404, "Not found") : Propfind(c, collectionHref, name, "0", body);
                default:
                    return Text(405, "Method not allowed");
            }
        }

        private string BasicUser(HttpListenerRequest req)
        {
            string auth = req.Headers["Authorization"];
            if (auth == null || !auth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
            string pair;
            try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6).Trim())); }
            catch (FormatException) { return null; }
            int colon = pair.IndexOf(':');
            if (colon < 0) return null;
            string user = pair.Substring(0, colon);
            return accounts.TryGetValue(user, out var pw) && pw == pair.Substring(colon + 1) ? user : null;
        }

        /// <summary>If-Match (an ETag list or *) and If-None-Match (an ETag list or *), RFC 7232.</summary>
        private static bool Preconditions(HttpListenerRequest req, Item item)
        {
            string ifMatch = req.Headers["If-Match"], ifNoneMatch = req.Headers["If-None-Match"];
            bool Matches(string header) => header.Trim() == "*" ? item != null
                : item != null && header.Split(',').Select(t => t.Trim()).Any(t => t == item.Etag || t == "W/" + item.Etag);
            if (ifMatch != null && !Matches(ifMatch)) return false;
            if (ifNoneMatch != null && Matches(ifNoneMatch)) return false;
            return true;
        }

        // ---- PROPFIND / REPORT ----

        private Reply Propfind(Collection c, string collectionHref, string name, string depth, byte[] body)
        {
            XElement root = body.Length == 0 ? null : ParseXml(body);
            var asked = root?.Element(D + "prop")?.Elements().Select(e => e.Name).ToList();
            var ms = new XElement(D + "multistatus");
            if (name == null)
            {
                ms.Add(Response(collectionHref, asked ?? new List<XName> { D + "resourcetype", D + "displayname", D + "sync-token", CS + "getctag" },
                    n => CollectionProp(c, n)));
                if (depth == "1")
                    foreach (var i in c.Items.OrderBy(i => i.Key, StringComparer.Ordinal))
                        ms.Add(ItemResponse(c, collectionHref, i.Key, asked));
            }
            else ms.Add(ItemResponse(c, collectionHref, name, asked));
            return Multistatus(ms);
        }

        private Reply Report(Collection c, string collectionHref, byte[] body)
        {
            var root = ParseXml(body);
            if (root == null || root.Name != D + "sync-collection")
                return Xml(403, new XElement(D + "error", new XElement(D + "supported-report")));
            string tokenText = ((string)root.Element(D + "sync-token") ?? "").Trim();
            int since = 0;
            if (tokenText.Length > 0)
            {
                var m = Regex.Match(tokenText, @"(\d+)$");
                if (!m.Success || !int.TryParse(m.Groups[1].Value, NumberStyles.None, CultureInfo.InvariantCulture, out since) || since > c.Token)
                    return Xml(403, new XElement(D + "error", new XElement(D + "valid-sync-token")));
            }
            var asked = root.Element(D + "prop")?.Elements().Select(e => e.Name).ToList() ?? new List<XName> { D + "getetag" };
            var ms = new XElement(D + "multistatus");
            foreach (var i in c.Items.Where(i => i.Value.Token > since).OrderBy(i => i.Value.Token))
                ms.Add(ItemResponse(c, collectionHref, i.Key, asked));
            if (since > 0)
                foreach (var d in c.Deleted.Where(d => d.Value > since).OrderBy(d => d.Value))
                    ms.Add(new XElement(D + "response", new XElement(D + "href", collectionHref + Uri.EscapeDataString(d.Key)),
                        new XElement(D + "status", "HTTP/1.1 404 Not Found")));
            ms.Add(new XElement(D + "sync-token", c.Token.ToString(CultureInfo.InvariantCulture)));
            return Multistatus(ms);
        }

        private static object CollectionProp(Collection c, XName n)
        {
            if (n == D + "resourcetype") return new object[] { new XElement(D + "collection"), new XElement(c.IsAddressBook ? Card + "addressbook" : Cal + "calendar") };
            if (n == D + "displayname") return CollectionName;
            if (n == D + "sync-token") return c.Token.ToString(CultureInfo.InvariantCulture);
            if (n == CS + "getctag") return c.Token.ToString(CultureInfo.InvariantCulture);
            return null;
        }

        private XElement ItemResponse(Collection c, string collectionHref, string name, List<XName> asked)
        {
            var item = c.Items[name];
            return Response(collectionHref + Uri.EscapeDataString(name),
                asked ?? new List<XName> { D + "getetag", D + "getlastmodified", D + "getcontenttype", D + "resourcetype" },
                n =>
                {
                    if (n == D + "getetag") return item.Etag;
                    if (n == D + "getlastmodified") return item.Modified.ToString("r", CultureInfo.InvariantCulture);
                    if (n == D + "getcontenttype") return c.ContentType;
                    if (n == D + "resourcetype") return "";
                    if ((c.IsAddressBook && n == Card + "address-data") || (!c.IsAddressBook && n == Cal + "calendar-data"))
                        return Encoding.UTF8.GetString(c.Read(name));
                    return null;
                });
        }

        /// <summary>A DAV:response with a 200 propstat for the known properties and a 404 one for the others.</summary>
        private static XElement Response(string href, IEnumerable<XName> asked, Func<XName, object> value)
        {
            var found = new XElement(D + "prop");
            var missing = new XElement(D + "prop");
            foreach (var n in asked.Distinct())
            {
                var v = value(n);
                if (v == null) missing.Add(new XElement(n)); else found.Add(new XElement(n, v));
            }
            var r = new XElement(D + "response", new XElement(D + "href", href));
            if (found.HasElements || !missing.HasElements)
                r.Add(new XElement(D + "propstat", found, new XElement(D + "status", "HTTP/1.1 200 OK")));
            if (missing.HasElements)
                r.Add(new XElement(D + "propstat", missing, new XElement(D + "status", "HTTP/1.1 404 Not Found")));
            return r;
        }

        private static XElement ParseXml(byte[] body)
        {
            try { return XDocument.Load(new MemoryStream(body)).Root; }
            catch (Exception) { return null; }
        }

        private static Reply Multistatus(XElement ms) => Xml(207, ms);

        private static Reply Xml(int status, XElement root)
        {
            root.Add(new XAttribute(XNamespace.Xmlns + "d", D.NamespaceName), new XAttribute(XNamespace.Xmlns + "card", Card.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "cal", Cal.NamespaceName), new XAttribute(XNamespace.Xmlns + "cs", CS.NamespaceName));
            var doc = new XDocument(new XDeclaration("1.0", "utf-8", null), root);
            using (var ms = new MemoryStream())
            {
                // Entitize keeps the CRLFs of vCards/iCalendars inside address-data/calendar-data (as &#xD;)
                var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true, NewLineHandling = NewLineHandling.Entitize };
                using (var w = XmlWriter.Create(ms, settings)) doc.Save(w);
                return new Reply { Status = status, Body = ms.ToArray(), ContentType = "application/xml; charset=utf-8" };
            }
        }

        private static Reply Text(int status, string text) =>
            new Reply { Status = status, Body = Encoding.UTF8.GetBytes(text + "\n"), ContentType = "text/plain; charset=utf-8" };
    }
}
