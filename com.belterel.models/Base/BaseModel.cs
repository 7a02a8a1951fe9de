/*
 * Root of the model hierarchy: every model gets a Guid primary key DSN and a per-instance
 * PropertyBag keyed by PropertyInfo. GetValueFromBag reads values from that bag, either through a
 * property lambda or through the PropertyInfo itself. CharacteristicDetail is a small model that
 * links a characteristic key to another record through LINK_DSN.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using com.belterel.models.attributes;

namespace com.belterel.models.Base
{
    [DataContract]
    public abstract class BaseModel : IPrimaryKey
    {
        public const String TableName = null;

        [Column("DSN", Order = 0)]
        [NewGuidWhenEmpty]
        [DataMember]
        [PrimaryKey]
        [StoreInBag]
        public virtual Guid DSN { get; set; }

        // Markierung ob das Modified Datum überschrieben wurde
        internal bool ModifiedWasChanged = false;


        /// <summary>
        /// The default caption is empty, and derived models may override it.
        /// </summary>
        public virtual String GetLinkCaption()
        {
            return String.Empty;
        }

        /// <summary>
        /// The property is taken from the lambda body. Value-type properties arrive wrapped in a
        /// conversion to object (a UnaryExpression), so its operand is used instead. The member
        /// must be a property, or the cast throws.
        /// </summary>
        internal OutType GetValueFromBag<InType, OutType>(Expression<Func<InType, object>> memberExpression)
        {
            var key = (PropertyInfo)((memberExpression.Body as MemberExpression) ??
                    ((UnaryExpression)memberExpression.Body).Operand as MemberExpression).Member;


            return GetValueFromBag<OutType>(key);
        }

        /// <summary>
        /// A missing key returns default(OutType), such as Guid.Empty or null. If the stored value
        /// has a different type, the cast throws.
        /// </summary>
        internal OutType GetValueFromBag<OutType>(PropertyInfo key)
        {
            object temp;
            if (this.PropertyBag.ContainsKey(key) && this.PropertyBag.TryGetValue(key, out temp))
            {
                return (OutType)temp;
            }

            return default(OutType);
        }


        internal Dictionary<PropertyInfo, Object> PropertyBag = new Dictionary<PropertyInfo, object>();

        public Dictionary<string, object> LcidColumns = new Dictionary<string, object>();
    }

    public class CharacteristicDetail : BaseModel
    {
        [DataMember]
        [Column("MKM_DSN")]
        public Guid CharacteristicsDSN { get; set; }

        [DataMember]
        [Column("LINK_DSN")]
        public Guid LinkDsn { get; set; }
    }
}
