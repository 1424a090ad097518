/*
 * Wraps one SNameData and exposes it through copy-returning operations. Qualify, Unqualify and
 * every Replace method clone the instance, change the copy and return it, leaving this instance as
 * it was. Parsing tries every parser in a fixed order and keeps the first that accepts. Rendering,
 * qualifying and unqualifying pick the parser from the current NameType. ToCosName and
 * FederalApplicationName go through ToString, so they throw whenever the name is not consistent
 * for its type.
 */
using System;
using omg.org.CosNaming;

namespace garvito.ngp.Common
{
    public class ObjectName
    {
        private SNameData _data;

        public ObjectName()
        {
            reset();
        }

        /// <summary>
        /// The object type, id and access point start as empty strings, set by reset.
        /// </summary>
        public ObjectName(ENameType type, string domain, string parent)
        {
            reset();

            _data.NameType = type;
            _data.Domain = domain;
            _data.ObjectParent = parent;
        }

        /// <summary>
        /// Unlike the other constructors this one skips reset, so every field holds exactly what
        /// was passed, including null.
        /// </summary>
        public ObjectName(ENameType type, string domain, string parent, string objectType, string objectId,
                          string accessPoint)
        {
            _data = new SNameData();
            _data.NameType = type;
            _data.Domain = domain;
            _data.ObjectParent = parent;
            _data.ObjectType = objectType;
            _data.ObjectId = objectId;
            _data.AccessPoint = accessPoint;
        }

        public static ObjectName Parse(string name)
        {
            NameComponent[] COSName = CorbaHelpers.StringToCosName(name);
            return Parse(COSName);
        }

        /// <summary>
        /// A rejected path leaves the reset values in place. Since the last parser in the chain
        /// always refuses, a path no parser accepts ends in EInvalidName.
        /// </summary>
        public static ObjectName Parse(NameComponent[] name)
        {
            var result = new ObjectName();
            if (Parsers.Parse(name, ref result._data))
            {
                return result;
            }
            throw new EInvalidName("Could not parse object name");
        }

        /// <summary>
        /// An NT_UNKNOWN name maps to the fake parser, which always reports consistent and renders
        /// an empty string.
        /// </summary>
        public override string ToString()
        {
            INameParser parser = Parsers.GetParser(_data.NameType);
            if (!parser.IsConsistent(_data))
            {
                throw new EInvalidName("Could not convert object name to string. Name is not consistent");
            }
            return parser.ToString(_data);
        }

        public NameComponent[] ToCosName()
        {
            return CorbaHelpers.StringToCosName(ToString());
        }

        public ObjectName Qualify(string defaultNodeName, string defaultDomainName)
        {
            // Clone copies the struct, so the parser's ref changes land only on the copy.
            var result = Clone() as ObjectName;
            INameParser parser = Parsers.GetParser(result._data.NameType);
            parser.Qualify(ref result._data, defaultNodeName, defaultDomainName);
            return result;
        }

        /// <summary>
        /// With a null node, local names become global, incomplete names throw ArgumentException,
        /// and role or unknown names throw InvalidOperationException.
        /// </summary>
        public ObjectName QualifyDomain(string defaultDomainName)
        {
            return Qualify(null, defaultDomainName);
        }

        public ObjectName QualifyNode(string defaultNodeName)
        {
            return Qualify(defaultNodeName, null);
        }

        /// <summary>
        /// Parses, qualifies and renders in one step. For example "T.1" with node "N" gives
        /// "hosts/N/T.1".
        /// </summary>
        public static String QualifyNode(string name, string nodeName)
        {
            return Parse(name).QualifyNode(nodeName).ToString();
        }

        public ObjectName QualifyHost(string hostName)
        {
            return QualifyNode(hostName);
        }

        public static String QualifyHost(string name, string hostName)
        {
            return QualifyNode(name, hostName);
        }

        public ObjectName Unqualify(string defaultNodeName, string defaultDomainName)
        {
            var result = Clone() as ObjectName;
            INameParser parser = Parsers.GetParser(result._data.NameType);
            parser.Unqualify(ref result._data, defaultNodeName, defaultDomainName);
            return result;
        }

        public ObjectName UnqualifyDomain(string defaultDomainName)
        {
            return Unqualify(null, defaultDomainName);
        }

        /// <summary>
        /// With a null domain, global names throw ArgumentException, and local names owned by this
        /// node become incomplete.
        /// </summary>
        public ObjectName UnqualifyNode(string defaultNodeName)
        {
            return Unqualify(defaultNodeName, null);
        }

        public static String UnqualifyNode(string name, string nodeName)
        {
            return Parse(name).UnqualifyNode(nodeName).ToString();
        }

        public ObjectName UnqualifyHost(string hostName)
        {
            return UnqualifyNode(hostName);
        }

        public static String UnqualifyHost(string name, string hostName)
        {
            return UnqualifyNode(name, hostName);
        }

        /// <summary>
        /// SNameData is a struct, so the assignment copies all six fields into the new instance.
        /// </summary>
        public object Clone()
        {
            var result = new ObjectName();
            result._data = _data;
            return result;
        }

        #region Properties

        public ENameType NameType
        {
            get { return _data.NameType; }
        }

        public ObjectName ReplaceNameType(ENameType value)
        {
            var result = Clone() as ObjectName;
            result._data.NameType = value;
            return result;
        }

        public string Domain
        {
            get { return _data.Domain; }
        }

        public ObjectName ReplaceDomain(string value)
        {
            var result = Clone() as ObjectName;
            result._data.Domain = value;
            return result;
        }

        public string ObjectParent
        {
            get { return _data.ObjectParent; }
        }

        public ObjectName ReplaceObjectParent(string value)
        {
            var result = Clone() as ObjectName;
            result._data.ObjectParent = value;
            return result;
        }

        public string ObjectType
        {
            get { return _data.ObjectType; }
        }

        public string ObjectId
        {
            get { return _data.ObjectId; }
        }

        public string ObjectTypeDotId
        {
            get { return _data.ObjectType + "." + _data.ObjectId; }
        }

        /// <summary>
        /// Renders the name without its access point. For example "hosts/N/T.1/ap" gives
        /// "hosts/N/T.1".
        /// </summary>
        public string FederalApplicationName
        {
            get
            {
                return ReplaceAccessPoint(string.Empty).ToString();
            }
        }

        public ObjectName ReplaceObjectId(string value)
        {
            var result = Clone() as ObjectName;
            result._data.ObjectId = value;
            return result;
        }

        public string AccessPoint
        {
            get { return _data.AccessPoint; }
        }

        public ObjectName ReplaceAccessPoint(string value)
        {
            var result = Clone() as ObjectName;
            result._data.AccessPoint = value;
            return result;
        }

        public string AccessPointId
        {
            get { return _data.AccessPointId; }
        }

        #endregion Properties

        #region Parsers

        /// <summary>
        /// Each parser is created once per process and shared by all names. None of them holds any
        /// state.
        /// </summary>
        private static class Parsers
        {
            private static INameParser _parserFake { get; set; }

            private static INameParser _parserLocal { get; set; }

            private static INameParser _parserGlobal { get; set; }

            private static INameParser _parserRole { get; set; }

            private static INameParser _parserShared { get; set; }

            private static INameParser _parserIncomplete { get; set; }

            static Parsers()
            {
                _parserFake = new NameParserFake();
                _parserLocal = new NameParserLocal();
                _parserGlobal = new NameParserGlobal();
                _parserRole = new NameParserRole();
                _parserShared = new NameParserShared();
                _parserIncomplete = new NameParserIncomplete();
            }

            public static INameParser GetParser(ENameType type)
            {
                switch (type)
                {
                    case ENameType.NT_INCOMPLETE:
                        return _parserIncomplete;

                    case ENameType.NT_GLOBAL_NAME:
                        return _parserGlobal;

                    case ENameType.NT_LOCAL_NAME:
                        return _parserLocal;

                    case ENameType.NT_SHARED:
                        return _parserShared;

                    case ENameType.NT_ROLE_NAME:
                        return _parserRole;

                    case ENameType.NT_UNKNOWN:
                        return _parserFake;

                    default:
                        throw new ApplicationException(
                            string.Format("Name parser not found, unknown parser's type: {0}", type.ToString()));
                }
            }

            /// <summary>
            /// Short-circuit evaluation stops at the first parser that accepts, and later parsers
            /// never see the path. The fake parser always refuses, so the chain returns false when
            /// no real parser matches.
            /// </summary>
            public static bool Parse(NameComponent[] name, ref SNameData data)
            {
                return _parserIncomplete.Parse(name, ref data)
                       || _parserGlobal.Parse(name, ref data)
                       || _parserLocal.Parse(name, ref data)
                       || _parserShared.Parse(name, ref data)
                       || _parserRole.Parse(name, ref data)
                       || _parserFake.Parse(name, ref data);
            }
        }

        #endregion Parsers

        /// <summary>
        /// Every string field starts empty rather than null, which the Trim-based consistency
        /// checks rely on.
        /// </summary>
        private void reset()
        {
            _data = new SNameData();
            _data.NameType = ENameType.NT_UNKNOWN;
            _data.Domain = string.Empty;
            _data.ObjectParent = string.Empty;
            _data.ObjectType = string.Empty;
            _data.ObjectId = string.Empty;
            _data.AccessPoint = string.Empty;
        }

        #region Exceptions

        public class EInvalidName : ApplicationException
        {
            public EInvalidName()
            {
            }

            public EInvalidName(string message)
                : base(message)
            {
            }
        }

        #endregion Exceptions

        /// <summary>
        /// Two names are equal when all six fields of their data match, via SNameData.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ObjectName;
            if (other == null)
            {
                return false;
            }
            return other._data.Equals(_data);
        }

        public override int GetHashCode()
        {
            return _data.GetHashCode();
        }
    }
}
