/*
 * Defines a public two-value enum with implicit values StorageSource = 0 and BackupSource = 1.
 */
using Drarerex.Execution;
using Drarerex.Logging;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Bindings;
using garvito.ngp.Common;
using garvito.ru.InfraServer;
using omg.org.CosTrading;
using ConfiguratorInterface;
using garvito.ru.InfraServer._New;
using Drarerex.BaseTypes;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Bindings
{
    public enum ArchiveBindingSourceType
    {
        /// <summary>
        /// As the zero value, StorageSource is what an uninitialised field or
        /// default(ArchiveBindingSourceType) holds.
        /// </summary>
        StorageSource,
        BackupSource
    }
}
