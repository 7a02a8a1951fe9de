/*
 * Adds the columns that main records share on top of the DSN key: creator, owner and modifier user
 * keys, creation and touch times, a BelteRel ID, a note and access rights. It also adds a lazily
 * built list of characteristics. Attributes on the properties describe their automatic values.
 * Setting Modified raises this class's ModifiedWasChanged flag.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using com.belterel.models.attributes;
using com.belterel.models.attributes.HelperToDB;

namespace com.belterel.models.Base
{
    [DataContract]
    public abstract class MainBaseModel : BaseModel
    {
        /// <summary>
        /// This field hides the base field of the same name. The Modified setter raises this one,
        /// so code that reads the flag through a BaseModel reference sees the base field instead.
        /// </summary>
        internal new bool ModifiedWasChanged = false;

        [DataMember]
        [Column("CREATOR_DSN")]
        [CurrentUserDsn(OnlyWhen = ChangeModifier.OnlyWhenEmpty)]
        public Guid CreatorDSN { get; set; }

        [DataMember]
        [Column("NEU_BEN_DSN")]
        [CurrentUserDsn(OnlyWhen = ChangeModifier.OnlyWhenEmpty)]
        [StoreInBag]
        public Guid OwnerDSN { get; set; }

        [DataMember]
        [Column("ÄN_Ben_DSN")]
        [CurrentUserDsn]
        public Guid ModifierDSN { get; set; }

        private DateTime _modified;

        [DataMember]
        [Column("Touch")]
        [CurrentTime(OnlyWhenValue = ECurrentTimeValue.WasNotChanged)]
        public DateTime Modified
        {
            get { return _modified; }
            // Every assignment sets the flag, including one made during deserialization and one
            // that repeats the same value.
            set
            {
                _modified = value;
                ModifiedWasChanged = true;
            }
        }

        [DataMember]
        [Column("Angelegt")]
        [CurrentTime(OnlyWhenValue = ECurrentTimeValue.MinValue)]
        public DateTime Created { get; set; }

        [DataMember]
        [Column("Kennung", Order = 0)]
        [GenerateBelteRelID]
        [StoreInBag]
        public virtual String BelteRelID { get; set; }

        [DataMember]
        [Column("Notiz")]
        public String Note { get; set; }

        [DataMember]
        [Column("Acl")]
        [StoreInBag]
        [AccessRightsConverter]
        public AccessRights AccessRights { get; set; } = new AccessRights();

        /// <summary>
        /// Characteristics start as a lazy wrapper whose factory builds an empty list.
        /// </summary>
        public LazyCollection<Characteristic> Characteristics { get; set; } = new LazyCollection<Characteristic>(() => new System.Collections.Generic.List<Characteristic>());
    }
}
