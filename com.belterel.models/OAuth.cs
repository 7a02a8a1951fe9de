namespace com.belterel.models
{
    using com.belterel.models.Base;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;
    using com.belterel.models.attributes;

    /// <summary>
    /// An OAuth token kept in X_OAuthTokens
    /// </summary>
    [DataContract]
    [Table("X_OAuthTokens")]
    public class OAuth : BaseModel
    {
        [DataMember]
        [Column("tokenId")]
        public Guid TokenId { get; set; }

        [DataMember]
        [Column("token")]
        public string Token { get; set; }

        [DataMember]
        [Column("modified")]
        [CurrentTime]
        public DateTime Modified { get; set; }
    }
}
