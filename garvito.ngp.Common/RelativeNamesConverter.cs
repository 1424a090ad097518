/*
 * Applies one fixed node and domain context to many names, qualifying relative names into full
 * ones and unqualifying full names back. The context comes either from a reference object name or
 * from explicit strings. When both the node and the domain are null, every method returns its
 * input unchanged.
 */
namespace garvito.ngp.Common
{
    public class RelativeNamesConverter
    {
        private string domainName;
        private string nodeName;

        public RelativeNamesConverter(string localObject) : this(ObjectName.Parse(localObject))
        {
        }

        /// <summary>
        /// A global reference supplies both its domain and its owner, and a local one only its
        /// owner. Any other type leaves both fields null, which turns every method into a
        /// pass-through.
        /// </summary>
        public RelativeNamesConverter(ObjectName objectName)
        {
            if (objectName.NameType == ENameType.NT_GLOBAL_NAME)
            {
                domainName = objectName.Domain;
                nodeName = objectName.ObjectParent;
            }
            else if (objectName.NameType == ENameType.NT_LOCAL_NAME)
            {
                nodeName = objectName.ObjectParent;
            }
        }

        public RelativeNamesConverter(string domainName_, string nodeName_)
        {
            domainName = domainName_;
            nodeName = nodeName_;
        }

        /// <summary>
        /// Provides qualification of local part of relative name
        /// </summary>
        /// <param name="name"> value <a href="ngp://Registry/domains/New_York/hosts/Test_Host/corbaloc.BootService/"> ngp://Registry/domains/New_York/hosts/Test_Host/corbaloc.BootService/</a>
        /// obtained as a result of subrequest procedure
        /// </param>
        /// <returns>Returns the qualified name</returns>
        public string Qualify(string name)
        {
            if ((nodeName == null) && (domainName == null))
            {
                return name;
            }
            // These two values are returned as they are. Parsing either one would match no parser
            // and throw EInvalidName.
            if ("" == name || "-" == name)
            {
                return name;
            }

            // For example, with domain "D" and node "N", "T.1/ap" becomes "domains/D/N/T.1/ap".
            // With only node "N", as from a local reference, "T.1" becomes "hosts/N/T.1".
            return ObjectName.Parse(name).Qualify(nodeName, domainName).ToString();
        }

        /// <summary>
        /// Provides qualification of local part of relative name
        /// </summary>
        /// <param name="name"> value <a href="ngp://Registry/domains/New_York/hosts/Test_Host/corbaloc.BootService/"> ngp://Registry/domains/New_York/hosts/Test_Host/corbaloc.BootService/</a>
        /// obtained as a result of subrequest procedure
        /// </param>
        /// <returns>Returns the qualified name</returns>
        public string[] Qualify(string[] names)
        {
            if ((nodeName == null) && (domainName == null))
            {
                return names;
            }

            // Each element goes through the single-name overload, so "" and "-" pass through and
            // any other unparsable element throws.
            string[] res = new string[names.Length];
            for (int i = 0; i < names.Length;++i)
                res[i] = Qualify(names[i]);
            return res;
        }

        /// <summary>
        /// Provides unqualification
        /// </summary>
        /// <param name="name"> value <a href="ngp://OP/CORBA/corbaloc.NodeManager/Process">ngp://OP/CORBA/corbaloc.NodeManager/Process</a>
        ///  obtained as a result of message processing
        /// </param>
        /// <returns name="name">Returns unqualified name</returns>
        public string Unqualify(string name)
        {
            if ((nodeName == null) && (domainName == null))
            {
                return name;
            }
            if ("" == name || "-" == name)
            {
                return name;
            }
            // For example, with domain "D" and node "N", "domains/D/N/T.1" becomes "T.1",
            // "domains/D/M/T.1" becomes "hosts/M/T.1", and "domains/E/N/T.1" stays unchanged. When
            // the domain is null, as from a local reference, a global name throws
            // ArgumentException.
            return ObjectName.Parse(name).Unqualify(nodeName, domainName).ToString();
        }

        /// <summary>
        /// Provides unqualification
        /// </summary>
        /// <param name="name"> value <a href="ngp://OP/CORBA/corbaloc.NodeManager/Process">ngp://OP/CORBA/corbaloc.NodeManager/Process</a>
        ///  obtained as a result of message processing
        /// </param>
        /// <returns name="name">Returns unqualified name</returns>
        public string[] Unqualify(string[] names)
        {
            if ((nodeName == null) && (domainName == null))
            {
                return names;
            }

            // Each element goes through the single-name overload, so "" and "-" pass through and
            // any other unparsable element throws.
            string[] res = new string[names.Length];
            for (int i = 0; i < names.Length; ++i)
                res[i] = Unqualify(names[i]);
            return res;
        }
    }
}
