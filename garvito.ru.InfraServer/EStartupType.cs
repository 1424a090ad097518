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
        public enum EStartupType {START_UNKNOWN,START_AUTO,START_MANUAL,START_DISABLED,
            // Names the admin client (025) uses for the same values.
            StLocal = START_UNKNOWN, SuTAuto = START_AUTO, SuTManual = START_MANUAL, SuTUnused = START_DISABLED,
            // Names 044 uses for the same values.
            ST_LOCAL = START_UNKNOWN, AutoStart = START_AUTO, SUT_AUTO = START_AUTO, SUT_MANUAL = START_MANUAL};
    }
}
