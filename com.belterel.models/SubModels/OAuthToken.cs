/*
 * Carries an OAuth token's subject, issue and expiry times in UTC, and its protected ticket string
 * as data members.
 */
using System;
using System.Runtime.Serialization;
namespace com.belterel.models.SubModels
{
    public class OAuthToken
    {
        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public DateTime IssuedUtc { get; set; }

        [DataMember]
        public DateTime ExpiresUtc { get; set; }

        [DataMember]
        public string ProtectedTicket { get; set; }

    }
}
