/*
 * Holds XML-serializable settings: a row/column grid with sinks placed on it, a window position
 * and size, and video/audio source lists with a transport. Three root classes share the element
 * name "configuration", so each file must be read with the serializer for its matching type.
 */
namespace MONITOR_UI
{
    using System.Xml.Serialization;
    using System.Windows.Forms;

    public class SinkConfig
    {
        public int row;
        public int col;
        public int span;
        public string source;
    }

    [XmlRoot("configuration")]
    public class MonitorUserConfig
    {
        public int rows = 1;
        public int cols = 1;
        [XmlArray("sinks", IsNullable = false), XmlArrayItem("sink", IsNullable = false)]
        public SinkConfig[] sinks = new SinkConfig[] { };
    }

    [XmlRoot("configuration")]
    public class MonitorLayoutConfig
    {
        public double x = 0;
        public double y = 0;
        /// <summary>
        /// Defaults are computed when the object is constructed: 40000 over a 1600-pixel
        /// working-area width gives 25. That is 400 pixels expressed as a percentage of the width.
        /// </summary>
        public double w = 40000d / Screen.PrimaryScreen.WorkingArea.Width;
        public double h = 30000d / Screen.PrimaryScreen.WorkingArea.Height;
    }

    [XmlRoot("configuration")]
    public class MonitorConfig
    {
        [XmlElement("sources")]
        public MonitorSources sources;
        public NetworkConfig networkConfig;
    }

    public class MonitorSources
    {
        [XmlArray("video", IsNullable = false), XmlArrayItem("source", IsNullable = false)]
        public string[] video;
        [XmlArray("audio", IsNullable = false), XmlArrayItem("source", IsNullable = false)]
        public string[] audio;
    }

    public class NetworkConfig
    {
        public string transport;
    }
}
