using System.IO;
using System.Xml.Serialization;

namespace com.belterel.utils.Settings
{
    /// <summary>
    /// Reads settings of type T from their XML file
    /// </summary>
    public static class GenericXmlFile<T> where T : new()
    {
        /// <summary>
        /// The settings of the file, or the defaults when there is no file yet
        /// </summary>
        public static T LoadXml(string path)
        {
            if (!File.Exists(path))
            {
                return new T();
            }

            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return (T) new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
