/*
 * Stores one typed value of a field for a main record. Text goes in Value, ranges go in
 * FromValue/ToValue and FromNumber/ToNumber, and references go in FieldTypeOptionDsn or LinkDsn.
 * Each SetValue overload fills the slots that its input type uses. GetValue<T> reads them back by
 * target type, so a value should be read with the type that matches the overload that wrote it.
 * Numbers, booleans and dates share the FromNumber/ToNumber pair, and a single value sets both
 * ends equal.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using com.belterel.models.attributes;
using com.belterel.models.Enums;

namespace com.belterel.models.Base
{
    [DataContract]
    public abstract class Detail : BaseDetail
    {
        [DataMember]
        [Column("Fldartop_DSN")]
        public Guid FieldTypeOptionDsn { get; set; }

        [DataMember]
        [Column("Eingabe")]
        [MaxLength(254)]
        public String Value { get; set; }

        [DataMember]
        [Column("von_str")]
        public String FromValue { get; set; }

        [DataMember]
        [Column("bis_str")]
        public String ToValue { get; set; }

        /// <summary>
        /// The three obsolete properties are aliases that read and write the same storage as Value,
        /// FromValue and ToValue; they declare no data member of their own.
        /// </summary>
        [Obsolete("Property is deprecated. Please use new method 'Value'.")]
        public String Input
        { 
            get { return Value; }
            set { Value = value; }
        }

        [Obsolete("Property is deprecated. Please use new method 'FromValue'.")]
        public String FromInput
        {
            get { return FromValue; }
            set { FromValue = value; }
        }

        [Obsolete("Property is deprecated. Please use new method 'ToValue'.")]
        public String ToInput
        {
            get { return ToValue; }
            set { ToValue = value; }
        }

        [DataMember]
        [Column("von_num")]
        public Double FromNumber { get; set; }

        [DataMember]
        [Column("bis_num")]
        public Double ToNumber { get; set; }

        [DataMember]
        [Column("LINK_DSN")]
        public Guid LinkDsn { get; set; }

        /// <summary>
        /// This starts as a non-null, empty AccessRights object; the converter attribute maps it to
        /// the Acl column.
        /// </summary>
        [DataMember]
        [Column("Acl")]
        [AccessRightsConverter]
        public AccessRights AccessRights { get; set; } = new AccessRights();

        [DataMember]
        public String FieldTypeName { get; set; }

        [DataMember]
        public String FieldTypeCustomMappingName { get; set; }

        [DataMember]
        public String FieldTypeOptionCustomMappingName { get; set; }

        [DataMember]
        public Boolean IsIntervalField { get; set; }

        /// <summary>
        /// Only the Type of the given field type decides where the Guid goes; see the switch in the
        /// next overload.
        /// </summary>
        public void SetValue(FieldType fieldtype, Guid value)
        {
            SetValue(fieldtype.Type, value);
        }

        /// <summary>
        /// An Option type stores the Guid in FieldTypeOptionDsn, and Address, Relationship and Cast
        /// store it in LinkDsn. Any other field type leaves the detail unchanged.
        /// </summary>
        public void SetValue(FieldTypeType fieldtype, Guid value)
        {
            switch (fieldtype)
            {
                case FieldTypeType.Option:
                    FieldTypeOptionDsn = value;
                    break;
                case FieldTypeType.Address:
                case FieldTypeType.Relationship:
                case FieldTypeType.Cast:
                    LinkDsn = value;
                    break;
            }
        }

        /// <summary>
        /// Booleans are written in every form: Value gets "Ja" or "Nein", the range text gets the
        /// upper-case form, and both numbers get 1 or 0. So GetValue&lt;Double&gt;() returns 1 or
        /// 0.
        /// </summary>
        public void SetValue(Boolean value)
        {
            if (value)
            {
                Value = "Ja";
                FromValue = "JA";
                ToValue = "JA";
                FromNumber = 1;
                ToNumber = 1;
            }
            else
            {
                Value = "Nein";
                FromValue = "NEIN";
                ToValue = "NEIN";
                FromNumber = 0;
                ToNumber = 0;
            }
        }

        public void SetValue(String value)
        {
            Value = value;
        }

        /// <summary>
        /// The text is cleared so the number pair alone carries the value. A single number is
        /// stored as a range from itself to itself; for example, 2.5 gives FromNumber = ToNumber =
        /// 2.5.
        /// </summary>
        public void SetValue(Double value)
        {
            Value = String.Empty;
            FromNumber = value;
            ToNumber = value;
        }

        /// <summary>
        /// Behaves like the Double overload after widening; for example, 7 becomes 7.0 at both
        /// ends.
        /// </summary>
        public void SetValue(Int32 value)
        {
            Value = String.Empty;
            FromNumber = Convert.ToDouble(value);
            ToNumber = Convert.ToDouble(value);
        }

        /// <summary>
        /// Value holds the short date string in the current culture. Both numbers hold the OLE
        /// Automation form, which GetValue&lt;DateTime&gt;() turns back into a DateTime.
        /// </summary>
        public void SetValue(DateTime value)
        {
            Value = value.ToShortDateString();
            FromNumber = value.ToOADate();
            ToNumber = value.ToOADate();
        }

        /// <summary>
        /// The bounds are stored in the order given; for example, (3, 8) gives FromNumber 3 and
        /// ToNumber 8.
        /// </summary>
        public void SetValue(Int32 value, Int32 toValue)
        {
            Value = String.Empty;
            FromNumber = Convert.ToDouble(value);
            ToNumber = Convert.ToDouble(toValue);
        }

        public void SetValue(Double fromValue, Double toValue)
        {
            Value = String.Empty;
            FromNumber = fromValue;
            ToNumber = toValue;
        }


        /// <summary>
        /// The source is chosen by the requested type alone. For Guid, a non-empty LinkDsn wins
        /// over a non-empty FieldTypeOptionDsn, and Guid.Empty is the fallback.
        /// </summary>
        public T GetValue<T>()
        {
            if (typeof(T) == typeof(Guid) && LinkDsn != Guid.Empty)
                return (T) Convert.ChangeType(LinkDsn, typeof(T));


            if (typeof(T) == typeof(Guid) && FieldTypeOptionDsn != Guid.Empty)
                return (T)Convert.ChangeType(FieldTypeOptionDsn, typeof(T));

            if (typeof(T) == typeof(Guid))
                return (T)Convert.ChangeType(Guid.Empty, typeof(T));



            // For String, a null or empty Value comes back as "" and never as null.
            if (typeof(T) == typeof(String) && !String.IsNullOrEmpty(Value))
                return (T)Convert.ChangeType(Value, typeof(T));

            if (typeof(T) == typeof(String))
                return (T)Convert.ChangeType("", typeof(T));




            // Double and DateTime read only FromNumber, so for a range the From bound is returned
            // and ToNumber is ignored.
            if (typeof(T) == typeof(Double))
                return (T)Convert.ChangeType(FromNumber, typeof(T));

            if (typeof(T) == typeof(DateTime))
                return (T)Convert.ChangeType(DateTime.FromOADate(FromNumber), typeof(T));

            // Any other type, including Int32, gets its default value (for example 0), even when
            // FromNumber is set.
            return default(T);
        }
    }
}
