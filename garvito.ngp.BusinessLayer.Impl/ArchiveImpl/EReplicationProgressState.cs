/*
 * Declares an assembly-internal enum of six states, numbered implicitly from Unknown = 0 up to
 * NoData = 5, so only code inside this assembly can use it.
 */
using Drarerex.Execution;
using Drarerex.Logging;
using omg.org.CosTrading;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Bindings;
using garvito.ngp.Common;
using garvito.ru.InfraServer;
using garvito.ru.MMSS;
using garvito.ru.vmda;

using garvito.ru.InfraServer._New;
using ConfiguratorInterface;
using Drarerex.BaseTypes;
using garvito.ru.Notification;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    internal enum EReplicationProgressState
    {
        /// <summary>
        /// Zero value, so a default-initialised state reads as Unknown.
        /// </summary>
        Unknown,
        InProgress,
        Finished,
        /// <summary>
        /// TimeoutError, InternalError and NoData take the values 3, 4 and 5.
        /// </summary>
        TimeoutError,
        InternalError,
        NoData
    }
}
