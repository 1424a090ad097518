/*
 * A volume's dump, the XML that VideoFileSystem's DumpVolume writes and mainForm reads: the volume's
 * file, its contexts (id, name, sources) and every block with its type (0 = free), the context it
 * belongs to and its sources (bit n-1 set = the context's n-th source). The block members are
 * properties so that the property grid shows a clicked block.
 */
using System.Xml.Serialization;

namespace MMStorageMonitor
{
    [XmlRoot("VolumeDump")]
    public class VolumeDump
    {
        [XmlAttribute("volume")]
        public string volume;

        [XmlArray("contexts"), XmlArrayItem("context")]
        public ContextInfo[] contexts;

        [XmlArray("blocks"), XmlArrayItem("block")]
        public BlockInfo[] blocks;
    }

    public class ContextInfo
    {
        [XmlAttribute("id")]
        public int id;

        [XmlAttribute("name")]
        public string name;

        [XmlElement("source")]
        public SourceInfo[] source;
    }

    public class SourceInfo
    {
        [XmlAttribute("uuid")]
        public string uuid;

        [XmlAttribute("name")]
        public string name;
    }

    public class BlockInfo
    {
        [XmlAttribute("id")]
        public int id { get; set; }

        [XmlAttribute("type")]
        public int type { get; set; }

        [XmlAttribute("context")]
        public int context { get; set; }

        [XmlAttribute("sources")]
        public int sources { get; set; }
    }
}
