// Stand-in for the "CardDav" DAV client library (namespace CardDav), NOT the real library.
// The two members that take or give a Thought.vCards vCard (AdConverter.cs, DavConnector.SaveContact);
// text <-> vCard goes through that library's vCardStandardReader / vCardStandardWriter.
using System;
using System.Collections.Generic;
using System.IO;
using Thought.vCards;

namespace CardDav
{
    public partial class Client
    {
        /// <summary>GET of an address-book resource, read into a vCard; 404 throws.</summary>
        public vCard GetThoughtVCard(string davName)
        {
            using (var reader = new StringReader(GetVcard(davName) ?? ""))
                return new vCardStandardReader().Read(reader);
        }

        /// <summary>PUT of a vCard (written as vCard text). Returns "etag" (new ETag), "davName" and "href".</summary>
        public Dictionary<string, string> AddThoughtVcard(vCard card, string davName, EndpointType type = EndpointType.Contacts, string ifMatch = null)
        {
            if (card == null) throw new ArgumentNullException(nameof(card));
            using (var writer = new StringWriter())
            {
                new vCardStandardWriter().Write(card, writer);
                return AddVcard(writer.ToString(), davName, type, ifMatch);
            }
        }
    }
}
