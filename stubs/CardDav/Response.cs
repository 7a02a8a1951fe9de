// Stand-in for the "CardDav" DAV client library (namespace CardDav.Response), NOT the real library.
// The answer types of a sync-collection REPORT (RFC 6578), shaped exactly as MobileSyncService uses them
// (com.belterel.mobilesync.davconnector DavConnector.cs, com.belterel.mobilesync JobWorker.cs and the converters, com.belterel.mobilesync.artifacts BaseSyncModel.cs).
using System;
using System.Collections.Generic;
using System.Net;

namespace CardDav.Response
{
    /// <summary>One resource of a DAV collection as the sync sees it.</summary>
    public interface IDavElement
    {
        /// <summary>Server path of the resource, e.g. /dav.php/addressbooks/{account}/BELTEREL/{DavName}.</summary>
        string Href { get; }
        /// <summary>Last path segment of Href (unescaped), e.g. "0A1B....VCF" or "....ics".</summary>
        string DavName { get; }
        /// <summary>ETag as the server sent it (with its quotes); null for deleted resources.</summary>
        string Etag { get; }
        /// <summary>Last change (UTC): DAV:getlastmodified, or the time of the report for deletions.</summary>
        DateTime Modified { get; }
        /// <summary>OK for a changed or new resource, NotFound for a deleted one.</summary>
        HttpStatusCode Status { get; }
    }

    public class DavElement : IDavElement
    {
        public string Href { get; set; }
        public string DavName { get; set; }
        public string Etag { get; set; }
        public DateTime Modified { get; set; }
        public HttpStatusCode Status { get; set; }

        public override string ToString() => $"{(int)Status} {Href} {Etag}";
    }

    /// <summary>Answer of a sync-collection REPORT: what changed since the token sent, and the new token.</summary>
    public class DavResponse
    {
        public List<DavElement> Elements { get; set; } = new List<DavElement>();
        /// <summary>The new sync token (the integer the server's DAV:sync-token ends with).</summary>
        public int SyncToken { get; set; }
        /// <summary>The DAV:sync-token exactly as the server sent it.</summary>
        public string RawSyncToken { get; set; }
    }
}
