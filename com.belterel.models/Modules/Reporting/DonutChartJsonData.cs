using System.Collections.Generic;
using System.Runtime.Serialization;

namespace com.belterel.models.Modules.Reporting
{
    [DataContract]
    public class DonutChartJsonData
    {
        /// <summary>
        /// This stays null until Data is assigned, because the constructor creates no dictionary.
        /// </summary>
        private Dictionary<string, int> _data;

        public DonutChartJsonData()
        {

        }
        
        [DataMember]
        // Wertepaare, welche grafisch dargestellt werden sollen
        public Dictionary<string, int> Data { get => _data; set => _data = value; }

        [DataMember]
        // legt fest, ob das Diagramm als Datei abgespeichert und somit nicht per Stream an FlfDesk übergeben werden soll
        public bool SaveAsFile { get; set; }

        [DataMember]
        // Zielordner für das anzulegenden Diagramm
        public string FilePath { get; set; }

        /// <summary>
        /// Height and Width default to zero unless the caller sets them.
        /// </summary>
        [DataMember]
        // Hightanteil in px
        public int Height { get; set; }

        [DataMember]
        // Widthanteil in px
        public int Width { get; set; }
    }
}
