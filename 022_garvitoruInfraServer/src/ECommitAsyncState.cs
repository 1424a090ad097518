using System;
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;


namespace garvito.ru.InfraServer
{
    namespace _New
    {
        [Serializable()]
        [IdlEnum()]
        [RepositoryID("IDL:garvito.ru/InfraServer/New/ECommitAsyncState:1.0")]
        public enum ECommitAsyncState {ECAS_Processing,ECAS_Success,ECAS_Failed,ECAS_Retry,ECAS_CurrentStateChanged,ECAS_InconsistentChangeSet,ECAS_Unknown};
    }
}
