/*
 * Process-wide cache of XmlSerializer instances keyed by type name plus root element name, such as
 * "System.UInt16:first", so each pair is built once and then reused.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace garvito.ngp.BusinessLayer.Impl
{
    public static class XmlSerializersStorage
    { 
        private static Dictionary<string, XmlSerializer> _serializers = new Dictionary<string, XmlSerializer>();
        private static object _lock = new Object();

        static public XmlSerializer Get(Type t, string rootName)
        {
            XmlSerializer serializer;
            string key = String.Format("{0}:{1}", t.ToString(), rootName);

            // Lookup and insert happen under one lock, so concurrent callers can't both build the
            // same key and make Add throw.
            lock (_lock)
            {
                if (!_serializers.TryGetValue(key, out serializer))
                {
                    serializer = new XmlSerializer(t, new XmlRootAttribute(rootName));
                    _serializers.Add(key, serializer);
                }
            }

            return serializer;
        }

    }
}
