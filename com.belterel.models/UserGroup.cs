using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using com.belterel.models.attributes;
using System.Collections.Generic;

namespace com.belterel.models
{
    /// <summary>
    /// Unlike User, this class has no Table attribute.
    /// </summary>
    [DataContract]
    public class UserGroup : Base.BaseModel
    {
        #region Columns

        [DataMember]
        [Column("GruppenName")]
        public string GroupName { get; set; }

        [DataMember]
        [Column("Notiz")]
        public string Note { get; set; }

        /// <summary>
        /// Members are held here as a single stored string, separate from the Members collection
        /// below.
        /// </summary>
        [Column("Mitglieder")]
        [DataMember]
        public string MembersString { get; set; }

        /// <summary>
        /// Same CurrentTime rule as User: the attribute is limited to the MinValue case.
        /// </summary>
        [DataMember]
        [Column("Touch")]
        [attributes.CurrentTime(OnlyWhenValue = attributes.ECurrentTimeValue.MinValue)]
        public DateTime Modified { get; set; }

        [DataMember]
        [Column("Angelegt")]
        [attributes.CurrentTime(OnlyWhenValue = attributes.ECurrentTimeValue.MinValue)]
        public DateTime Created { get; set; }

        /// <summary>
        /// Has no DataMember, so the member list is not serialized with the group. The factory
        /// supplies an empty list.
        /// </summary>
        public LazyCollection<User> Members { get; set; } = new LazyCollection<User>(() => new List<User>());
        #endregion Columns

        #region HelperMethodes
        /// <summary>
        /// For a correct DataBinding in the GroupMemberDialogue TextBox as input of the Name, has to be the ToString()
        /// overriden to display the GroupName instead of its path.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns null when GroupName is unset, so bound controls show nothing.
            return GroupName;
        }
        #endregion HelperMethodes
    }
}
