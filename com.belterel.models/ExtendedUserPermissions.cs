using System.Runtime.Serialization;

namespace com.belterel.models
{
    /// <summary>
    /// The user's rights to create entries (BEN.Rechte, lines 42 to 51)
    /// </summary>
    [DataContract]
    public class ExtendedUserPermissions
    {
        [DataMember]
        public bool CreateAddress { get; set; } = true;
        [DataMember]
        public bool CreateDetail { get; set; } = true;
        [DataMember]
        public bool CreateActivity { get; set; } = true;
        [DataMember]
        public bool CreateProject { get; set; } = true;
        [DataMember]
        public bool CreateConnex { get; set; } = true;
        [DataMember]
        public bool CreateDocument { get; set; } = true;
        [DataMember]
        public bool CreateInquiry { get; set; } = true;
        [DataMember]
        public bool CreateEstate { get; set; } = true;
        [DataMember]
        public bool CreateContract { get; set; } = true;

        /// <summary>
        /// Whether the user may create entries of the model T
        /// </summary>
        public bool GetForModel<T>()
        {
            switch (typeof(T).Name)
            {
                case nameof(Address): return CreateAddress;
                case nameof(Details): return CreateDetail;
                case nameof(Activity): return CreateActivity;
                case nameof(Project): return CreateProject;
                case nameof(Document): return CreateDocument;
                case nameof(Inquiry): return CreateInquiry;
                case nameof(Estate): return CreateEstate;
                case nameof(Contract): return CreateContract;
                default: return true;
            }
        }
    }
}
