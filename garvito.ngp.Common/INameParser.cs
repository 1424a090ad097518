/*
 * Contract for a naming scheme that parses naming-service name components into SNameData,
 * validates and prints it, and adds or strips default node and domain names.
 */
using omg.org.CosNaming;

namespace garvito.ngp.Common
{
    internal interface INameParser
    {
        string Id
        {
            get;
        }

        bool IsConsistent(SNameData data);

        bool IsValidName(NameComponent[] name);

        string ToString(SNameData data);

        bool Parse(NameComponent[] name, ref SNameData data);

        void Qualify(ref SNameData data, string defaultNodeName, string defaultDomainName);

        void Unqualify(ref SNameData data, string defaultNodeName, string defaultDomainName);
    }
}
