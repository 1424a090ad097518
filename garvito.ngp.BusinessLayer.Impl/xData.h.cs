/*
 * Contract MacroDictionary uses to write, read and compare its values as XML.
 */
using System.Xml;

namespace garvito.ngp.BusinessLayer.Impl
{

    interface IMapValueXmlAdapter
    {
        void Serialize(XmlWriter writer, object value);
  
        object Deserialize(XmlReader reader);
       
        bool IsEquals(object lhs, object rhs);
    }

}
