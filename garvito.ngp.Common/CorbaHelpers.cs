/*
 * Converts between slash-separated name strings and CosNaming component arrays, and picks parts
 * out of a name by the position its first component implies. In "hosts" and "roles" paths the
 * object component is at index 2, in "domains" paths it is at index 3, and in unprefixed paths it
 * is at index 0. The helpers index the array directly, so a path shorter than its prefix implies
 * throws IndexOutOfRangeException.
 */
using System;
using omg.org.CORBA;
using omg.org.CosNaming;
using System.Linq;

namespace garvito.ngp.Common
{
    public static class CorbaHelpers
    {
        /// <summary>
        /// Each component becomes its id, plus ".kind" when the kind is not empty, joined by '/'.
        /// For example {("hosts",""), ("N",""), ("T","1")} gives "hosts/N/T.1", and an empty array
        /// gives "".
        /// </summary>
        public static string CosNameToString(NameComponent[] theName)
        {
            string name = "";
            foreach (NameComponent t in theName)
            {
                if (name.Length != 0)
                    name += "/";
                name += t.id;
                if (t.kind.Length != 0)
                    name = name + "." + t.kind;
            }
            return name;
        }

        public static NameComponent[] StringToCosName(string sName)
        {
            char[] sep = { '/' };
            // Split keeps empty parts, so a leading, trailing or doubled slash produces a
            // component with an empty id.
            string[] parts = sName.Split(sep);
            NameComponent[] ptrName = new NameComponent[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                // The split happens at the last dot, so "a.b.c" gives id "a.b" and kind "c". A
                // trailing dot, as in "T.", leaves the whole text as the id with an empty kind,
                // because nothing follows the dot.
                int kindIndex = parts[i].LastIndexOf('.');

                if ((-1 != kindIndex) && ((kindIndex + 1) < parts[i].Length))
                {
                    ptrName[i] = new NameComponent(parts[i].Substring(0, kindIndex), parts[i].Substring(kindIndex + 1));
                }
                else
                {
                    ptrName[i] = new NameComponent(parts[i], "");
                }
            }
            return ptrName;
        }

        public static string GetLocalName(string objectName)
        {
            NameComponent[] name = CorbaHelpers.StringToCosName(objectName);
            return CosNameToString(GetLocalName(name));
        }

        public static string GetFullLocalName(string objectName)
        {
            return CosNameToString(GetFullLocalName(CorbaHelpers.StringToCosName(objectName)));
        }

        /// <summary>
        /// Returns the index of the object's "type.id" component for the prefix found in the first
        /// component's id.
        /// </summary>
        static int getLocalNamePosition(NameComponent[] name)
        {
            switch (name[0].id)
            {
                case "hosts":
                    return 2;
                case "roles":
                    return 2;
                case "domains":
                    return 3;
                default:
                    return 0;
            };
        }

        /// <summary>
        /// Returns only the object component. For example "domains/D/N/T.1/ap" gives "T.1".
        /// </summary>
        public static NameComponent[] GetLocalName(NameComponent[] name)
        {
            return new NameComponent[1]
			{
				name[getLocalNamePosition(name)]
			};
        }

        /// <summary>
        /// Returns the object component and everything after it. For example "domains/D/N/T.1/ap"
        /// gives "T.1/ap".
        /// </summary>
        public static NameComponent[] GetFullLocalName(NameComponent[] name)
        {
            return name.Skip(getLocalNamePosition(name)).ToArray();
        }

        /// <summary>
        /// Keeps the prefix through the object component and drops any access point. For example
        /// "hosts/N/T.1/ap" keeps three components, and an unprefixed path keeps only its first.
        /// </summary>
        public static NameComponent[] GetServiceName(NameComponent[] name)
        {
            NameComponent[] result;
            if ((name[0].id == "hosts") ||
                (name[0].id == "roles"))
            {
                result = new NameComponent[] 
				{ 
					name[0], 
					name[1], 
					name[2], 
				};
            }
            else if (name[0].id == "domains")
            {
                result = new NameComponent[] 
				{ 
					name[0], 
					name[1], 
					name[2], 
					name[3], 
				};
            }
            else
            {
                result = new NameComponent[] 
				{ 
					name[0],  
				};
            }
            return result;
        }

        /// <summary>
        /// Returns the kind of the object component, which is the part after its dot. For example
        /// "hosts/N/T.1" gives "1".
        /// </summary>
        public static string GetObjectIDFromUID(string uid)
        {
            NameComponent[] name = StringToCosName(uid);
            if ((name[0].id == "hosts") ||
                (name[0].id == "roles"))
            {
                return name[2].kind;
            }
            else if (name[0].id == "domains")
            {
                return name[3].kind;
            }

            return name[0].kind;
        }

        /// <summary>
        /// Returns the id of the component just before the object. For example "domains/D/N/T.1"
        /// gives "N".
        /// </summary>
        public static string GetObjectOwnerFromUID(string uid)
        {
            NameComponent[] name = StringToCosName(uid);
            if ((name[0].id == "hosts") ||
                (name[0].id == "roles"))
            {
                return name[1].id;
            }
            else if (name[0].id == "domains")
            {
                return name[2].id;
            }

            return name[0].kind;
        }

        /// <summary>
        /// Returns the id of the object component, which is the part before its dot. For example
        /// "roles/R/T.1" gives "T".
        /// </summary>
        public static string GetObjectTypeFromUID(string uid)
        {
            NameComponent[] name = StringToCosName(uid);
            if ((name[0].id == "hosts") ||
                (name[0].id == "roles"))
            {
                return name[2].id;
            }
            else if (name[0].id == "domains")
            {
                return name[3].id;
            }

            return name[0].id;
        }

        /// <summary>
        /// Always reads the owner at index 1 and the object at index 2, whatever the first
        /// component is. For example "hosts/N/T.1/I.2" gives owner "N", type "T", id "1", intf "I"
        /// and intfId "2". With exactly three components, intf and intfId are empty.
        /// </summary>
        public static void ParseObjectUID(string uid, out string owner, out string type, out string id, out string intf, out string intfId)
        {
            NameComponent[] name = StringToCosName(uid);
            owner = name[1].id;
            type = name[2].id;
            id = name[2].kind;
            if (name.Length > 3)
            {
                intf = name[3].id;
                intfId = name[3].kind;
            }
            else
            {
                intf = intfId = "";
            }
        }
    }
}
