/*
 * Stores any CORBA-mapped object or array as XML under an object root tagged with the repository
 * id of its element type, and restores it without the caller naming the type. Serialize wraps the
 * value in StorableEvent<T> for its runtime type. Deserialize first reads the root through
 * StorableEventGhost only to get the type id, maps that id to a .NET type through the IIOP.NET
 * repository, then rewinds the stream and reads again with the typed serializer. Serializers for
 * each wrapped type are cached in one locked dictionary.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Serialization;
using omg.org.CORBA;
using Ch.Elca.Iiop.Idl;

namespace garvito.ngp.Common.Serialization
{
    [XmlRoot("object")]
    public class StorableEventGhost
    {
        #region Properties
        [XmlAttribute]
        public string type;
        [XmlAnyElement]
        public XmlNode[] nodes;
        #endregion
    }
    [XmlRoot("object")]
    public class StorableEvent<T>
    {
        #region Properties
        [XmlAttribute]
        public string type;
        [XmlAttribute]
        public bool isArray;
        [XmlElement]
        public T[] fields;
        #endregion

        /// <summary>
        /// A single value is still stored as a one-element fields array, with isArray false telling
        /// Deserialize to unwrap it.
        /// </summary>
        public StorableEvent(T obj)
        {
            OrbServices orb = OrbServices.GetSingleton();
            omg.org.CORBA.TypeCode typecode = orb.create_tc_for_type(typeof(T));
            this.type = typecode.id();
            this.fields = new T[] { obj };
            isArray = false;
        }
        public StorableEvent(T[] objs)
        {
            OrbServices orb = OrbServices.GetSingleton();
            omg.org.CORBA.TypeCode typecode = orb.create_tc_for_type(typeof(T));
            this.type = typecode.id();
            this.fields = objs;
            isArray = true;
        }
        public StorableEvent() { }
    }
    public static class ObjectSerializer
    {
        private static System.Xml.Serialization.XmlSerializer gser = new System.Xml.Serialization.XmlSerializer(typeof(StorableEventGhost));
        private static Dictionary<Type, System.Xml.Serialization.XmlSerializer> t_ser = new Dictionary<Type, System.Xml.Serialization.XmlSerializer>();
        /// <summary>
        /// For an array, the element type picks T and the array type picks the T[] constructor. For
        /// example, int[] builds StorableEvent&lt;int&gt; through its int[] constructor, while a
        /// single int uses the int one; a null source throws NullReferenceException.
        /// </summary>
        private static void PreSerialize(object src, out System.Xml.Serialization.XmlSerializer ser, out object wrapped)
        {
            if (src == null) throw new NullReferenceException();
            Type t = src.GetType();
            if (src is Array)
                t = t.GetElementType();
            Type targetType = typeof(StorableEvent<>).MakeGenericType(t);
            wrapped = targetType.GetConstructor(new Type[] { src.GetType() }).Invoke(new Object[] { src });
            lock (t_ser)
            {
                if (!t_ser.TryGetValue(targetType, out ser))
                {
                    ser = new System.Xml.Serialization.XmlSerializer(targetType);
                    t_ser.Add(targetType, ser);
                }
            }
        }
        public static void Serialize(object obj, Stream stream)
        {
            System.Xml.Serialization.XmlSerializer ser;
            object wrapped;
            PreSerialize(obj, out ser, out wrapped);
            ser.Serialize(stream, wrapped);
        }
        public static void Serialize(object obj, TextWriter writer)
        {
            System.Xml.Serialization.XmlSerializer ser;
            object wrapped;
            PreSerialize(obj, out ser, out wrapped);
            ser.Serialize(writer, wrapped);
        }
        /// <summary>
        /// The stream must be seekable, because its position is saved before the first pass and
        /// restored for the second. Repository ids with no matching type yield null.
        /// </summary>
        public static object Deserialize(Stream stream)
        {
            long pos = stream.Position;
            var ghost = (StorableEventGhost)gser.Deserialize(stream);
            if (ghost.type == "") return null;
            var target = Repository.GetTypeForId(ghost.type);
            if (target == null) return null;
            Type constructed = typeof(StorableEvent<>).MakeGenericType(target);
            System.Xml.Serialization.XmlSerializer ser;
            lock (t_ser)
            {
                if (!t_ser.TryGetValue(constructed, out ser))
                {
                    ser = new System.Xml.Serialization.XmlSerializer(constructed);
                    t_ser.Add(constructed, ser);
                }
            }
            stream.Position = pos;
            object converted = ser.Deserialize(stream);
            // The wrapper type is known only at run time, so its fields are read by reflection;
            // isArray decides between returning the whole array and its first element.
            bool isArray = (bool)constructed.GetField("isArray").GetValue(converted);
            Array objs = (Array)constructed.GetField("fields").GetValue(converted);
            if (isArray) return objs;
            else return objs.GetValue(0);
        }
    }
}
