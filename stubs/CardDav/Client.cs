// Stand-in for the "CardDav" DAV client library that MobileSyncService calls (namespace CardDav), NOT the
// real library. A small CardDAV/CalDAV client written from the call sites (com.belterel.mobilesync.davconnector DavConnector.cs and
// ClientManager.cs, com.belterel.mobilesync JobWorker.cs, AdConverter.cs, AppointmentConverter.cs) and the public protocols:
// WebDAV (RFC 4918), CardDAV (RFC 6352), CalDAV (RFC 4791) and sync-collection (RFC 6578).
// HTTP goes through HttpWebRequest with basic auth; an HTTP error status (401, 403, 412, 404 on GET, ...)
// surfaces as the WebException that HttpWebRequest throws, which the callers wrap in their BCxxx/BAxxx errors.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using CardDav.Response;

namespace CardDav
{
    /// <summary>Which collection of the account a call goes to.</summary>
    public enum EndpointType
    {
        /// <summary>The address book {server}/dav.php/addressbooks/{account}/BELTEREL/ (vCards).</summary>
        Contacts,
        /// <summary>The calendar {server}/dav.php/calendars/{account}/BELTEREL/ (iCalendar objects).</summary>
        Calendars
    }

    /// <summary>DAV client of one account on a Baikal server.</summary>
    public partial class Client
    {
        public const string CollectionName = "BELTEREL";
        private static readonly XNamespace D = "DAV:";

        private readonly string user;
        private readonly string password;

        public Client(string user, string password)
        {
            this.user = user ?? throw new ArgumentNullException(nameof(user));
            this.password = password ?? string.Empty;
        }

        /// <summary>Account name used in the URLs and for basic auth.</summary>
        public string User => user;

        /// <summary>Base URL of the server, e.g. http://127.0.0.1:5232 (a trailing /dav.php is accepted too).</summary>
        public string Server { get; private set; }

        /// <summary>Timeout of one request in milliseconds.</summary>
        public int Timeout { get; set; } = 100000;

        public void SetServer(string url)
        {
            if (string.IsNullOrEmpty(url)) throw new ArgumentException("server url is empty", nameof(url));
            Server = url.TrimEnd('/');
        }

        /// <summary>URL of the address book or calendar, ending in a slash.</summary>
        public string GetCollectionUrl(EndpointType type)
        {
            if (Server == null) throw new InvalidOperationException("SetServer was not called");
            string root = Server.EndsWith("/dav.php", StringComparison.OrdinalIgnoreCase) ? Server : Server + "/dav.php";
            string kind = type == EndpointType.Contacts ? "addressbooks" : "calendars";
            return $"{root}/{kind}/{Uri.EscapeDataString(user)}/{CollectionName}/";
        }

        /// <summary>URL of a resource; davName is its file name, e.g. "{UID}.vcf" or "{UID}.ics".</summary>
        public string GetResourceUrl(string davName, EndpointType type)
        {
            if (string.IsNullOrEmpty(davName)) throw new ArgumentException("davName is empty", nameof(davName));
            return GetCollectionUrl(type) + Uri.EscapeDataString(davName);
        }

        // ---- sync-collection (RFC 6578) ----

        /// <summary>Changes of the address book since syncToken (0 = initial sync: every vCard).</summary>
        public DavResponse GetContacts(int syncToken) => SyncCollection(EndpointType.Contacts, syncToken);

        /// <summary>Changes of the calendar since syncToken (0 = initial sync: every event).</summary>
        public DavResponse GetCalendarEntries(int syncToken) => SyncCollection(EndpointType.Calendars, syncToken);

        /// <summary>
        /// REPORT sync-collection on the collection. Elements holds each resource changed since the token
        /// (Status OK, Etag, Modified) and each one deleted since (Status NotFound); SyncToken the new token.
        /// </summary>
        public DavResponse SyncCollection(EndpointType type, int syncToken)
        {
            var body = new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement(D + "sync-collection", new XAttribute(XNamespace.Xmlns + "d", D.NamespaceName),
                    new XElement(D + "sync-token", syncToken > 0 ? syncToken.ToString(CultureInfo.InvariantCulture) : ""),
                    new XElement(D + "sync-level", "1"),
                    new XElement(D + "prop", new XElement(D + "getetag"), new XElement(D + "getlastmodified"))));
            string url = GetCollectionUrl(type);
            string xml;
            using (var response = Send("REPORT", url, Utf8(body), "application/xml; charset=utf-8",
                       new Dictionary<string, string> { ["Depth"] = "0" }))
            {
                xml = ReadText(response);
            }
            return ParseMultistatus(xml, new Uri(url).AbsolutePath);
        }

        private static DavResponse ParseMultistatus(string xml, string collectionPath)
        {
            var doc = XDocument.Parse(xml);
            var result = new DavResponse();
            DateTime now = DateTime.UtcNow;
            foreach (var r in doc.Root.Elements(D + "response"))
            {
                string href = (string)r.Element(D + "href");
                if (string.IsNullOrEmpty(href)) continue;
                string path = href.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? new Uri(href).AbsolutePath : href;
                if (path.TrimEnd('/') == collectionPath.TrimEnd('/')) continue; // the collection itself (e.g. 507)
                var element = new DavElement
                {
                    Href = path,
                    DavName = Uri.UnescapeDataString(path.TrimEnd('/').Split('/').Last()),
                    Modified = now,
                    Status = HttpStatusCode.OK
                };
                int status = StatusCode((string)r.Element(D + "status"));
                if (status == 404)
                {
                    element.Status = HttpStatusCode.NotFound;
                }
                else
                {
                    var props = r.Elements(D + "propstat")
                        .Where(ps => StatusCode((string)ps.Element(D + "status")) / 100 == 2)
                        .SelectMany(ps => ps.Elements(D + "prop").Elements()).ToList();
                    element.Etag = props.Where(p => p.Name == D + "getetag").Select(p => p.Value.Trim()).FirstOrDefault();
                    string modified = props.Where(p => p.Name == D + "getlastmodified").Select(p => p.Value.Trim()).FirstOrDefault();
                    if (DateTime.TryParse(modified, CultureInfo.InvariantCulture,
                            DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime m))
                        element.Modified = DateTime.SpecifyKind(m, DateTimeKind.Utc);
                }
                result.Elements.Add(element);
            }
            result.RawSyncToken = ((string)doc.Root.Element(D + "sync-token"))?.Trim();
            result.SyncToken = ParseSyncToken(result.RawSyncToken);
            return result;
        }

        /// <summary>The integer a sync token is or ends with ("7", "http://host/sync/7"); 0 if none.</summary>
        public static int ParseSyncToken(string token)
        {
            var m = Regex.Match(token ?? "", @"(\d+)\s*$");
            return m.Success && int.TryParse(m.Groups[1].Value, NumberStyles.None, CultureInfo.InvariantCulture, out int n) ? n : 0;
        }

        private static int StatusCode(string statusLine)
        {
            // "HTTP/1.1 404 Not Found"
            var m = Regex.Match(statusLine ?? "", @"^\s*HTTP/\S+\s+(\d{3})");
            return m.Success ? int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 200;
        }

        // ---- resources ----

        /// <summary>PUT of a vCard text. Returns "etag" (new ETag), "davName" and "href".</summary>
        public Dictionary<string, string> AddVcard(string vcard, string davName, EndpointType type = EndpointType.Contacts, string ifMatch = null)
            => Put(type, davName, vcard, "text/vcard; charset=utf-8", ifMatch);

        /// <summary>PUT of an iCalendar text. Returns "etag" (new ETag), "davName" and "href".</summary>
        public Dictionary<string, string> AddICal(string ical, string davName, EndpointType type = EndpointType.Calendars, string ifMatch = null)
            => Put(type, davName, ical, "text/calendar; charset=utf-8", ifMatch);

        /// <summary>
        /// PUT of a resource. ifMatch = ETag to replace only that version (412 otherwise), "*" to replace only
        /// an existing one; ifNoneMatch = true to create only (If-None-Match: *). Neither: create or overwrite.
        /// </summary>
        public Dictionary<string, string> Put(EndpointType type, string davName, string body, string contentType = null,
            string ifMatch = null, bool ifNoneMatch = false)
        {
            var headers = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(ifMatch)) headers["If-Match"] = ifMatch;
            if (ifNoneMatch) headers["If-None-Match"] = "*";
            contentType = contentType ?? (type == EndpointType.Contacts ? "text/vcard; charset=utf-8" : "text/calendar; charset=utf-8");
            string url = GetResourceUrl(davName, type);
            string etag;
            using (var response = Send("PUT", url, Encoding.UTF8.GetBytes(body ?? ""), contentType, headers))
            {
                etag = response.Headers["ETag"];
            }
            if (string.IsNullOrEmpty(etag)) etag = Get(davName, type)["etag"]; // a server may leave it out
            return new Dictionary<string, string> { ["etag"] = etag, ["davName"] = davName, ["href"] = new Uri(url).AbsolutePath };
        }

        /// <summary>GET of a resource. Returns "data" (body), "etag", "davName" and "href"; 404 throws.</summary>
        public Dictionary<string, string> Get(string davName, EndpointType type)
        {
            string url = GetResourceUrl(davName, type);
            using (var response = Send("GET", url, null, null, null))
            {
                return new Dictionary<string, string>
                {
                    ["data"] = ReadText(response), ["etag"] = response.Headers["ETag"],
                    ["davName"] = davName, ["href"] = new Uri(url).AbsolutePath
                };
            }
        }

        /// <summary>The vCard text of an address-book resource.</summary>
        public string GetVcard(string davName) => Get(davName, EndpointType.Contacts)["data"];

        /// <summary>The iCalendar text of a calendar resource, as a stream (for Calendar.LoadFromStream).</summary>
        public Stream GetICal(string davName) => new MemoryStream(Encoding.UTF8.GetBytes(Get(davName, EndpointType.Calendars)["data"]));

        /// <summary>DELETE of a resource. True if deleted, false if it was already gone (404); ifMatch as for Put.</summary>
        public bool Delete(string davName, EndpointType type, string ifMatch = null)
        {
            var headers = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(ifMatch)) headers["If-Match"] = ifMatch;
            try
            {
                using (Send("DELETE", GetResourceUrl(davName, type), null, null, headers)) return true;
            }
            catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
            {
                return false;
            }
        }

        // ---- HTTP ----

        /// <summary>One request; a status of 400 or more throws WebException (its Response has the status).</summary>
        private HttpWebResponse Send(string method, string url, byte[] body, string contentType, IDictionary<string, string> headers)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Timeout = Timeout;
            request.ReadWriteTimeout = Timeout;
            request.AllowAutoRedirect = false;
            request.ServicePoint.Expect100Continue = false;
            request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            if (headers != null)
                foreach (var h in headers) request.Headers[h.Key] = h.Value;
            if (body != null)
            {
                request.ContentType = contentType;
                request.ContentLength = body.Length;
                using (var s = request.GetRequestStream()) s.Write(body, 0, body.Length);
            }
            return (HttpWebResponse)request.GetResponse();
        }

        private static string ReadText(HttpWebResponse response)
        {
            using (var s = response.GetResponseStream())
            using (var reader = new StreamReader(s, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        private static byte[] Utf8(XDocument doc)
        {
            using (var ms = new MemoryStream())
            {
                using (var w = new StreamWriter(ms, new UTF8Encoding(false))) doc.Save(w, SaveOptions.DisableFormatting);
                return ms.ToArray();
            }
        }
    }
}
