using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using com.belterel.models;
using Thought.vCards;
using com.belterel.mobilesync.artifacts.Models.Base;

namespace com.belterel.mobilesync.artifacts.Models
{
    /// <summary>
    ///  defines the sync model for addresses
    /// </summary>
    public class AddressSyncModel : BaseSyncModel
    {
        /// <summary>
        /// This leaves LeftItemId as Guid.Empty and LeftEntity returning null until SetLeftEntity
        /// is called.
        /// </summary>
        public AddressSyncModel()
        {

        }
        /// <summary>
        /// The address must not be null, because SetLeftEntity reads its DSN and Modified.
        /// </summary>
        public AddressSyncModel(Address entity)
        {
            SetLeftEntity(entity);
        }

        /// <summary>
        /// decides - address belongs to contact => true OR address is a stand- alone address => false
        /// </summary>
        [DataMember]
        [Column("IsLinkedContact")]
        public bool IsLinkedContact { get; set; }

        /// <summary>
        /// contains the info for the vCard
        /// </summary>
        [DataMember]
        public vCard VCard { get; set; }
    }
}
