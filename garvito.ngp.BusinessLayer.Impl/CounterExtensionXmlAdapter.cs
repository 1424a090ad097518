/*
 * Converts counter extension objects to and from XML, writing a numeric type code before each one
 * so the concrete subclass can be rebuilt on reading. Serialize writes the code and then hands off
 * to the object's own writer. Deserialize reads the code first, so both sides depend on the same
 * element order.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class CounterExtensionXmlAdapter : IValueXmlAdapter
    {
        /// <summary>
        /// The lookup uses the exact runtime type, so an unlisted subclass makes Serialize throw
        /// KeyNotFoundException. Keep this map the inverse of KeyToType.
        /// </summary>
        private Dictionary<Type, ECounterExtensionType> TypeToKey = new Dictionary<Type, ECounterExtensionType>()
        {
             { typeof(CounterMacroExtension),  ECounterExtensionType.CE_MACRO },
             { typeof(CounterGroupExtension),  ECounterExtensionType.CE_GROUP }
        };

        private Dictionary<ECounterExtensionType, Type> KeyToType = new Dictionary<ECounterExtensionType, Type>()
        {
            { ECounterExtensionType.CE_MACRO,  typeof(CounterMacroExtension) },
            { ECounterExtensionType.CE_GROUP ,  typeof(CounterGroupExtension)}
        };

        public void Serialize(XmlWriter writer, object data)
        {
            CounterExtension ext = (CounterExtension)data;
            writer.WriteElementString("Type", ((int)TypeToKey[data.GetType()]).ToString());
            ext.WriteToXml(writer);
        }
        public object Deserialize(XmlReader reader)
        {
            CounterExtension ext = (CounterExtension)Activator.CreateInstance(KeyToType[(ECounterExtensionType)Convert.ToInt32(reader.ReadElementString("Type"))]);
            ext.ReadFromXml(reader);
            return ext;
        }
        public bool IsEquals(object lhs, object rhs)
        {
            // Two nulls compare as unequal here.
            return (lhs != null) && (rhs != null) && (lhs.Equals(rhs));
        }
    }
}
