/*
 * Holds XML-serializable layout settings: an outer rectangle that defaults to left 100, top 100,
 * width 800 and height 600, plus a list of views, each with its own rectangle and an endpoint
 * string.
 */
using System.Xml.Serialization;

namespace MMSS_CONF_GUI
{
    public class BoostMonitorConfig : garvito.ngp.Common.Config.BoostConfig
    {
        [XmlElement("left")]
        public int nLeft = 100;
        [XmlElement("top")]
        public int nTop = 100;
        [XmlElement("width")]
        public int nWidth = 800;
        [XmlElement("height")]
        public int nHeight = 600;

        [XmlElement("views")]
        public garvito.ngp.Common.Config.BoostVector<ViewsItem> views = new garvito.ngp.Common.Config.BoostVector<ViewsItem>();
        /// <summary>
        /// View fields have no initializers, so any element missing from the XML leaves its field
        /// at 0 or null.
        /// </summary>
        public class ViewsItem
        {
            [XmlElement("left")]
            public int nLeft;
            [XmlElement("top")]
            public int nTop;
            [XmlElement("width")]
            public int nWidth;
            [XmlElement("height")]
            public int nHeight;
            [XmlElement("endpoint")]
            public string sEndpoint;
        }
    }
}
