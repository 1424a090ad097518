/*
 * Adapter that lets the generic collections hold Counter values, leaving the XML format entirely
 * to Counter's own read and write methods; each read creates a fresh Counter.
 */
using System;
using System.Xml;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class CounterXmlAdapter : IValueXmlAdapter
    {
        public void Serialize(XmlWriter writer, object data)
        {
            Counter counter = (Counter)data;
            counter.WriteToXml(writer);
        }
        public object Deserialize(XmlReader reader)
        {
            Counter counter = new Counter();
            counter.ReadFromXml(reader);
            return counter;
        }
        public bool IsEquals(object lhs, object rhs)
        {
            return lhs.Equals(rhs);
        }
    }
}
