/*
 * Builds typed ServiceOffer objects from CosTrading offers for a GUI object entry that holds its
 * name, UID, type and status. The public-field and read/write-property attribute tables come from
 * reflection on T. The string-keyed offer<T> finds the offer type from the class attribute,
 * queries trading with an access_point constraint, and hands the first offer's properties to the
 * array overload. That overload fills the new T by matching property names. The instance
 * offer<T>() reuses the stored trading, uid and name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using omg.org.CosTrading;
using garvito.ngp.Component;
using ConfiguratorInterface;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.InfraServer;

namespace GuiClient
{
    /// <summary>
    /// Every new instance starts in normal status; status is the only value that can change after
    /// construction.
    /// </summary>
    public class ObjectInfo : IObjectInfo
    {
        string Name;
        string Uid;
        string Type;
        string offerType;
        Trading trading;
        EStatus Status;
        public override string ToString()
        {
            return Name;
        }
        public ObjectInfo(string name, string uid, string type, string offerType, Trading trading)
        {
            Name = name;
            Type = type;
            Uid = uid;
            Status = EStatus.eObjectStatus_Normal;
            this.offerType = offerType;
            this.trading = trading;
        }

        public string name
        {
            get { return Name; }
        }
        public string uid
        {
            get { return Uid; }
        }
        public string type
        {
            get { return Type; }
        }
        public EStatus status
        {
            get { return Status; }
            set { Status = value; }
        }

        /// <summary>
        /// Passes the literal "{0}" as the friendly name given to the result.
        /// </summary>
        public static T offer<T>(Trading trading, string uid) where T : ServiceOffer, new()
        {
            return offer<T>(trading, uid, "{0}");
        }

        /// <summary>
        /// Builds a new T from props, or returns null when assigning a value throws; the error is
        /// logged first.
        /// </summary>
        public static T offer<T>(_Property[] props, string uid, string name) where T : ServiceOffer, new()
        {
            Type type = typeof(T);
            Dictionary<string, FieldInfo> fields = new Dictionary<string, FieldInfo>();
            foreach (var field in type.GetFields())
            {
                if (!field.IsPublic)
                    continue;

                object[] customAttributes = field.GetCustomAttributes(typeof(PropertyAttribute), true);

                if (customAttributes.Length == 0)
                    continue;

                PropertyAttribute propAttribute = (PropertyAttribute)customAttributes[0];

                // An attribute with an empty Name maps the member's own name; a repeated key makes
                // Add throw outside the try, so the exception reaches the caller.
                fields.Add(propAttribute.Name=="" ? field.Name : propAttribute.Name, field);
            }
            Dictionary<string, PropertyInfo> properties = new Dictionary<string, PropertyInfo>();
            foreach (var property in type.GetProperties())
            {
                if (!property.CanRead || !property.CanWrite)
                    continue;

                object[] customAttributes = property.GetCustomAttributes(typeof(PropertyAttribute), true);

                if (customAttributes.Length == 0)
                    continue;

                PropertyAttribute propAttribute = (PropertyAttribute)customAttributes[0];

                properties.Add(propAttribute.Name == "" ? property.Name : propAttribute.Name, property);
            }

            
            T obj = new T();
            string host;
            string sID;
            string domain;
            string table;
            string rowid;
            // The UID is split into parts, and only the rowid part is kept, as the offer's id.
            CorbaHelpers.ParseObjectUID(uid, out host, out sID, out domain, out table, out rowid);
            obj.id = rowid;
            try
            {
                foreach (var prop in props)
                {
                    // Fields are checked before properties, so a name mapped in both tables sets
                    // only the field; names with no match are skipped.
                    if (fields.ContainsKey(prop.name))
                        fields[prop.name].SetValue(obj, prop.value.Value);
                    else if (properties.ContainsKey(prop.name))
                        properties[prop.name].SetValue(obj, prop.value.Value, null);
                }
                // friendly_name is set after the loop, so it overrides any value a property named
                // friendly_name wrote.
                obj.friendly_name = name;
                return obj;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            return default(T);
        }

        public static T offer<T>(Trading trading, string uid, string name) where T : ServiceOffer, new()
        {
            Type type = typeof(T);
            // The offer type is the OfferAttribute name, or the class name when the attribute is
            // missing or its Name is empty.
            object[] customAttributes = type.GetCustomAttributes(typeof(OfferAttribute), false);
            string offerType;
            if (customAttributes.Length == 0)
                offerType=type.Name;
            else
            {
                OfferAttribute pattr = (OfferAttribute)customAttributes[0];
                offerType = pattr.Name == "" ? type.Name : pattr.Name;
            }
            // For example, uid "abc" gives the constraint access_point=='abc'.
            string constraint = String.Format("access_point=='{0}'", uid);
            Offer[] offers;
            try
            {
                offers = trading.FindOffers(offerType,
                    constraint,
                    true);
            }
            catch (Exception e)
            {
                Log.Error(e);
                return default(T);
            }
            // When several offers match, only the first is used.
            if (offers.Length == 0)
                return default(T);
            return offer<T>(offers[0].properties, uid, name);
        }
        /// <summary>
        /// Only checks that offerType is not null; the query itself works out the offer type again
        /// from T.
        /// </summary>
        public T offer<T>() where T : ServiceOffer, new()
        {
            if (offerType == null)
                return default(T);
            return offer<T>(trading, uid, name);
        }
    }
}
