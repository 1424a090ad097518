/*
 * Lists the states an asynchronous commit can report, marked as an IDL enum for IIOP.NET, with
 * alias names that reuse existing values.
 */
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
        public enum ECommitAsyncState {ECAS_Processing,ECAS_Success,ECAS_Failed,ECAS_Retry,ECAS_CurrentStateChanged,ECAS_InconsistentChangeSet,ECAS_Unknown,
            // Names the admin client (025) uses for the same values.
            ECOMMIT_ASYNC_IN_PROGRESS = ECAS_Processing, ECOMMIT_ASYNC_COMPLETE = ECAS_Success, CommitFinished = ECAS_Success,
            /// <summary>
            /// ECOMMIT_ASYNC_CONFLICT equals ECAS_Retry (3), so ToString on a shared value may
            /// return either name.
            /// </summary>
            ECOMMIT_ASYNC_CONFLICT = ECAS_Retry, ECOMMIT_ASYNC_OWERRIDE_CONFLICT_SUSPECTED = ECAS_CurrentStateChanged};
    }
}
