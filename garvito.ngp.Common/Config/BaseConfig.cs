/*
 * Window settings that XmlSerializer stores as elements named after the public fields, except the
 * object id element. The derived type supplies the configuration root element.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace garvito.ngp.Common.Config
{
    public class BaseConfig
    {
        public string display;
        public int height;
        public int width; 
        public int top;
        public int left;
        [XmlElement("niss_object_id")]
        public string nissObjectId;
        public bool topmost;
    }

    [XmlRoot("configuration")]
    public class DefaultConfiguration : BaseConfig
    {

    }
}
