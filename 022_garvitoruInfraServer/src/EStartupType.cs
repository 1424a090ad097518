using System;
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;


namespace garvito.ru.InfraServer
{
    namespace _New
    {
        [Serializable()]
        [RepositoryID("IDL:garvito.ru/InfraServer/New/EStartupType:1.0")]
        [IdlEnum()]
        public enum EStartupType {START_UNKNOWN,START_AUTO,START_MANUAL,START_DISABLED};
    }
}
