using com.belterel.dal;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace com.belterel.utils.Settings
{
    /// <summary>
    /// Base of the settings that are kept in an XML file and read values from the BELTEREL database
    /// </summary>
    public class Settings
    {
        private static IDal _lastDal;

        public Settings(IDal dal)
        {
            Dal = dal;
            if (dal != null)
            {
                _lastDal = dal;
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public IDal Dal { get; set; }

        /// <summary>
        /// The file the settings were loaded from and are saved to
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public string XmlFile { get; set; }

        public void Save()
        {
            using (var stream = new FileStream(XmlFile, FileMode.Create, FileAccess.Write))
            {
                new XmlSerializer(GetType()).Serialize(stream, this);
            }
        }

        private static IDal DalOf(ITypeDescriptorContext context)
        {
            return (context?.Instance as Settings)?.Dal ?? _lastDal;
        }

        /// <summary>
        /// Offers the names of the property assists (EMSK) of the database
        /// </summary>
        public class GetFFEMSK : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                var names = DalOf(context)?.PropertyAssist.GetAll().Select(s => s.Name).OrderBy(s => s).ToArray();
                return new StandardValuesCollection(names ?? new string[0]);
            }
        }

        /// <summary>
        /// Offers the short names of all field types (FLDART) of the database
        /// </summary>
        public class GetFFFldArtTypAll : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                var names = DalOf(context)?.FieldType.GetAll().Select(s => s.Name).OrderBy(s => s).ToArray();
                return new StandardValuesCollection(names ?? new string[0]);
            }
        }
    }
}
