/*
 * Defines the parsed form of an object name and one parser per name shape. Each parser recognises
 * a CosNaming path, fills SNameData from it, renders it back to a slash-separated string, and
 * moves it between shapes by qualifying or unqualifying against a default node and domain. Local
 * paths start with "hosts", global paths with "domains" and role paths with "roles". Shared and
 * incomplete paths have no prefix and are told apart by which components carry a kind. Parse
 * writes into the caller's SNameData through ref, and only after IsValidName succeeds, so a
 * rejected path leaves the caller's fields untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using omg.org.CosNaming;

namespace garvito.ngp.Common
{
    public struct SNameData
    {
        public ENameType NameType;
        public string Domain;
        public string ObjectParent;
        public string ObjectType;
        public string ObjectId;
        public string AccessPoint;
        /// <summary>
        /// Returns the text after the last '.' of AccessPoint, but only when no '/' follows that
        /// dot. For example "x/Proc.1" gives "1", while "Proc.1/Sub" gives empty because the slash
        /// comes after the dot. Only the exact empty string takes the early return.
        /// </summary>
        public string AccessPointId
        {
            get
            {
                if (string.Empty == AccessPoint)
                {
                    return string.Empty;
                }

                var index1 = AccessPoint.LastIndexOf('.');
                var index2 = AccessPoint.LastIndexOf('/');
                if ((-1 == index1) || (index2 > index1))
                {
                    return string.Empty;
                }
                return AccessPoint.Substring(index1 + 1);
            }
        }

        /// <summary>
        /// Two values are equal only when all six fields match, using ordinal string equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is SNameData))
            {
                return false;
            }

            var temp = (SNameData) obj;
            return (temp.AccessPoint == AccessPoint)
                   && (temp.Domain == Domain)
                   && (temp.NameType == NameType)
                   && (temp.ObjectId == ObjectId)
                   && (temp.ObjectParent == ObjectParent)
                   && (temp.ObjectType == ObjectType);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    internal class Parser
    {
        /// <summary>
        /// Reading past the end of the path yields an empty string rather than throwing, so an
        /// optional trailing component simply comes back empty.
        /// </summary>
        public static void GetElement(NameComponent[] name, int index, out string id)
        {
            id = name.Length > index ? name[index].id : string.Empty;
        }

        public static void GetElement(NameComponent[] name, int index, out string id, out string kind)
        {
            GetElement(name, index, out id);
            kind = name.Length > index ? name[index].kind : string.Empty;
        }

        /// <summary>
        /// Joins the components from index onward, at most maxCount of them, back into "id.kind/id"
        /// text. For a five-component path and index 3, components 3 and 4 are joined. An index at
        /// or beyond the length yields an empty string.
        /// </summary>
        public static string GetElements(NameComponent[] name, int index, int maxCount)
        {
            IEnumerable<NameComponent> val = name.Skip(index).Take(Math.Min(name.Length - index, maxCount));
            return CorbaHelpers.CosNameToString(val.ToArray());
        }
    }

    /// <summary>
    /// Serves NT_UNKNOWN names. It never accepts a path, treats any data as consistent and renders
    /// it as an empty string. Moving such a name between shapes throws.
    /// </summary>
    internal class NameParserFake : Parser, INameParser
    {
        #region INameParser Members

        public string Id
        {
            get { return string.Empty; }
        }

        public bool IsConsistent(SNameData data)
        {
            return true;
        }

        public bool IsValidName(NameComponent[] name)
        {
            return false;
        }

        public string ToString(SNameData data)
        {
            return string.Empty;
        }

        public bool Parse(NameComponent[] name, ref SNameData data)
        {
            return false;
        }

        public void Qualify(ref SNameData data, string defaultNodeName, string defaultDomainName)
        {
            throw new InvalidOperationException();
        }

        public void Unqualify(ref SNameData data, string defaultNodeName, string defaultDomainName)
        {
            throw new InvalidOperationException();
        }

        #endregion
    }

    internal class NameParserLocal : Parser, INameParser
    {
        #region INameParser Members

        public string Id
        {
            get { return "hosts"; }
        }

        public bool IsConsistent(SNameData data)
        {
            return (ENameType.NT_LOCAL_NAME == data.NameType)
                   && (string.Empty != data.ObjectParent.Trim())
                   && (string.Empty != data.ObjectType.Trim())
                   && (string.Empty != data.ObjectId.Trim());
        }

        /// <summary>
        /// EPos.P_LAST - 1 is 3, so "hosts", the owner and the type.id component must all be
        /// present; the access point is optional. Only the id of the first component is compared,
        /// so its kind is not checked.
        /// </summary>
        public bool IsValidName(NameComponent[] name)
        {
            if (name.Length < (int) EPos.P_LAST - 1)
            {
                return false;
            }

            string typeName;
            GetElement(name, (int) EPos.P_TYPE, out typeName);

            return Id == typeName;
        }

        /// <summary>
        /// Produces "hosts/owner/type.id", with "/accesspoint" appended when AccessPoint is not
        /// empty.
        /// </summary>
        public string ToString(SNameData data)
        {
            string result = string.Format("{0}/{1}/{2}.{3}",
                                          Id,
                                          data.ObjectParent,
                                          data.ObjectType,
                                          data.ObjectId);

            if (string.Empty != data.AccessPoint)
            {
                result += string.Format("/{0}", data.AccessPoint);
            }

            return result;
        }

        public bool Parse(NameComponent[] name, ref SNameData data)
        {
            if (!IsValidName(name))
            {
                return false;
            }

            data.NameType = ENameType.NT_LOCAL_NAME;

            GetElement(name, (int) EPos.P_OWNER, out data.ObjectParent);
            GetElement(name, (int) EPos.P_ID_KIND, out data.ObjectType, out data.ObjectId);
            // Everything from the fourth component onward becomes the access point. For
            // "hosts/N/T.1/a/b", the access point is "a/b".
            data.AccessPoint = GetElements(name, (int) EPos.P_ACCESS_POINT_ID_KIND, int.MaxValue);
            return true;
        }

        /// <summary>
        /// With a domain, the name becomes global under that domain and keeps its owner. For
        /// example "hosts/N/T.1" with domain "D" becomes "domains/D/N/T.1". Without a domain,
        /// nothing changes.
        /// </summary>
        public void Qualify(ref SNameData data, string defaultNodeName, string defaultDomainName)
        {
            if (!string.IsNullOrEmpty(defaultDomainName))
            {
                data.NameType = ENameType.NT_GLOBAL_NAME;
                data.Domain = defaultDomainName;
            }
        }

        /// <summary>
        /// Only a name owned by the given node becomes incomplete. ObjectParent is kept, but the
        /// incomplete form's ToString never prints it.
        /// </summary>
        public void Unqualify(ref SNameData data, string defaultNodeName, string defaultDomainName)
        {
            if (string.IsNullOrEmpty(defaultNodeName) || (defaultNodeName != data.ObjectParent))
            {
                return;
            }
            data.NameType = ENameType.NT_INCOMPLETE;
        }

        #endregion

        /// <summary>
        /// Positions of the components in a local path. P_LAST - 1 is the minimum length, because
        /// the access point is optional.
        /// </summary>
        private enum EPos
        {
            P_TYPE = 0,
            P_OWNER,
            P_ID_KIND,
            P_ACCESS_POINT_ID_KIND,
            P_LAST
        };
    }

    internal class NameParserGlobal : Parser, INameParser
    {
        #region INameParser Members

        public string Id
        {
            get { return "domains"; }
        }

        public bool IsConsistent(SNameData data)
        {
            return (ENameType.NT_GLOBAL_NAME == data.NameType)
                   && (string.Empty != data.Domain.Trim())
                   && (string.Empty != data.ObjectParent.Trim())
                   && (string.Empty != data.ObjectType.Trim())
                   && (string.Empty != data.ObjectId.Trim());
        }

        /// <summary>
        /// EPos.P_LAST - 1 is 4, so a global path needs "domains", the domain, the owner and the
        /// type.id component.
        /// </summary>
        public bool IsValidName(NameComponent[] name)
        {
            if (name.Length < (int) EPos.P_LAST - 1)
            {
                return false;
            }

            string domainName;
            GetElement(name, (int) EPos.P_TYPE, out domainName);

            return Id == domainName;
        }

        public string ToString(SNameData data)
        {
            string result = string.Format("{0}/{1}/{2}/{3}.{4}",
                                          Id,
                                          data.Domain,
                                          data.ObjectParent,
                                          data.ObjectType,
                                          data.ObjectId);

            if (string.Empty != data.AccessPoint)
            {
                result += string.Format("/{0}", data.AccessPoint);
            }

            return result;
        }

        public bool Parse(NameComponent[] name, ref SNameData data)
        {
            if (!IsValidName(name))
            {
                return false;
            }

            data.NameType = ENameType.NT_GLOBAL_NAME;

            GetElement(name, (int) EPos.P_DOMAIN, out data.Domain);
            GetElement(name, (int) EPos.P_OWNER, out data.ObjectParent);
            GetElement(name, (int) EPos.P_ID_KIND, out data.ObjectType, out data.ObjectId);
            data.AccessPoint = GetElements(name, (int) EPos.P_ACCESS_POINT_ID_KIND, int.MaxValue);
            return true;
        }

        public void Qualify(ref SNameData data, string defaultNodeName, string defaultDomainName)
        {
        }

        /// <summary>
        /// A domain is required, so a null or empty domain throws even when only a node is meant. A
        /// name in another domain is returned unchanged. In the matching domain, the name drops to
        /// local, or to incomplete with its owner cleared when the node also matches. For example,
        /// "domains/D/N/T.1" unqualified with node "N" and domain "D" gives "T.1", and with node
        /// "M" gives "hosts/N/T.1".
        /// </summary>
        public void Unqualify(ref SNameData data, string defaultNodeName, string defaultDomainName)
        {
            if (string.IsNullOrEmpty(defaultDomainName))
            {
                throw new ArgumentException();
            }

            if (data.Domain != defaultDomainName)
            {
                return;
            }

            data.Domain = string.Empty;
            if (string.IsNullOrEmpty(defaultNodeName) || (defaultNodeName != data.ObjectParent))
            {
                data.NameType = ENameType.NT_LOCAL_NAME;
                return;
            }

            data.NameType = ENameType.NT_INCOMPLETE;
            data.ObjectParent = string.Empty;
        }

        #endregion

        private enum EPos
        {
            P_TYPE = 0,
            P_DOMAIN,
            P_OWNER,
            P_ID_KIND,
            P_ACCESS_POINT_ID_KIND,
            P_LAST
        };
    }

    internal class NameParserRole : Parser, INameParser
    {
        #region INameParser Members

        public string Id
        {
            get { return "roles"; }
        }

        public bool IsConsistent(SNameData data)
        {
            return (ENameType.NT_ROLE_NAME == data.NameType) && (string.Empty != data.ObjectParent.Trim());
        }

        /// <summary>
        /// EPos.P_LAST - 1 is 2, so "roles" and the owner suffice and the type.id component is
        /// optional.
        /// </summary>
        public bool IsValidName(NameComponent[] name)
        {
            if (name.Length < (int) EPos.P_LAST - 1)
            {
                return false;
            }

            string domainName;
            GetElement(name, (int) EPos.P_TYPE, out domainName);

            return Id == domainName;
        }

        /// <summary>
        /// The "/type.id" part is added only when ObjectType is not empty. An access point is never
        /// rendered, and Parse never reads one, so components after the third are ignored.
        /// </summary>
        public string ToString(SNameData data)
        {
            string result = string.Format("{0}/{1}", Id, data.ObjectParent);
            if (string.Empty != data.ObjectType)
            {
                result += string.Format("/{0}.{1}", data.ObjectType, data.ObjectId);
            }
            return result;
        }

        public bool Parse(NameComponent[] name, ref SNameData data)
        {
            if (!IsValidName(name))
            {
                return false;
            }

            data.NameType = ENameType.NT_ROLE_NAME;

            GetElement(name, (int) EPos.P_OWNER, out data.ObjectParent);
            GetElement(name, (int) EPos.P_ID_KIND, out data.ObjectType, out data.ObjectId);
            return true;
        }

        public void Qualify(ref SNameData data, string defaultNodeName, string defaultDomainName)
        {
            throw new InvalidOperationException();
        }

        public void Unqualify(ref SNameData data, string defaultNodeName, string defaultDomainName)
        {
            throw new InvalidOperationException();
        }

        #endregion

        private enum EPos
        {
            P_TYPE = 0,
            P_OWNER,
            P_ID_KIND,
            P_LAST
        };
    }

    internal class NameParserShared : Parser, INameParser
    {
        #region INameParser Members

        public string Id
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Unlike the other parsers, this check ignores NameType and does not trim, so
        /// whitespace-only fields pass.
        /// </summary>
        public bool IsConsistent(SNameData data)
        {
            return (string.Empty != data.ObjectParent)
                   && (string.Empty != data.ObjectType)
                   && (string.Empty != data.ObjectId);
        }

        /// <summary>
        /// A shared path has at least two components: a first with an id and no kind, then one with
        /// both an id and a kind, as in "Owner/T.1". The kind test on the first component keeps it
        /// disjoint from incomplete paths.
        /// </summary>
        public bool IsValidName(NameComponent[] name)
        {
            return (name.Length > 1)
                   && (string.Empty != name[0].id.Trim())
                   && (string.Empty == name[0].kind.Trim())
                   && (string.Empty != name[1].id.Trim())
                   && (string.Empty != name[1].kind.Trim());
        }

        /// <summary>
        /// Only owner and object are rendered; AccessPoint is neither parsed nor printed for this
        /// shape.
        /// </summary>
        public string ToString(SNameData data)
        {
            return string.Format("{0}/{1}.{2}", data.ObjectParent, data.ObjectType, data.ObjectId);
        }

        public bool Parse(NameComponent[] name, ref SNameData data)
        {
            if (!IsValidName(name))
            {
                return false;
            }

            data.NameType = ENameType.NT_SHARED;

            GetElement(name, 0, out data.ObjectParent);
            GetElement(name, 1, out data.ObjectType, out data.ObjectId);
            return true;
        }

        public void Qualify(ref SNameData data, string defaultNodeName, string defaultDomainName)
        {
        }

        public void Unqualify(ref SNameData data, string defaultNodeName, string defaultDomainName)
        {
        }

        #endregion
    }

    internal class NameParserIncomplete : Parser, INameParser
    {
        #region INameParser Members

        public string Id
        {
            get { return string.Empty; }
        }

        public bool IsConsistent(SNameData data)
        {
            return (string.Empty != data.ObjectType) && (string.Empty != data.ObjectId);
        }

        public bool IsValidName(NameComponent[] name)
        {
            // The first component is read without a length check. StringToCosName always yields at
            // least one component, because splitting any string returns at least one part.
            return (string.Empty != name[0].id.Trim()) && (string.Empty != name[0].kind.Trim());
        }

        public string ToString(SNameData data)
        {
            string result = string.Format("{0}.{1}", data.ObjectType, data.ObjectId);
            if (string.Empty != data.AccessPoint)
            {
                result += string.Format("/{0}", data.AccessPoint);
            }
            return result;
        }

        public bool Parse(NameComponent[] name, ref SNameData data)
        {
            if (!IsValidName(name))
            {
                return false;
            }

            data.NameType = ENameType.NT_INCOMPLETE;
            GetElement(name, 0, out data.ObjectType, out data.ObjectId);
            // Everything after the object component becomes the access point. For example
            // "T.1/a/b" gives an access point of "a/b".
            data.AccessPoint = GetElements(name, 1, int.MaxValue);
            return true;
        }

        /// <summary>
        /// A node is required, or ArgumentException is thrown. For example "T.1/ap" with node "N"
        /// and domain "D" becomes "domains/D/N/T.1/ap". With no domain it becomes "hosts/N/T.1/ap",
        /// and Domain is cleared.
        /// </summary>
        public void Qualify(ref SNameData data, string defaultNodeName, string defaultDomainName)
        {
            if (string.IsNullOrEmpty(defaultNodeName))
            {
                throw new ArgumentException();
            }

            data.ObjectParent = defaultNodeName;
            if (string.IsNullOrEmpty(defaultDomainName))
            {
                data.NameType = ENameType.NT_LOCAL_NAME;
                data.Domain = string.Empty;
            }
            else
            {
                data.NameType = ENameType.NT_GLOBAL_NAME;
                data.Domain = defaultDomainName;
            }
        }

        public void Unqualify(ref SNameData data, string defaultNodeName, string defaultDomainName)
        {
        }

        #endregion
    }
}
