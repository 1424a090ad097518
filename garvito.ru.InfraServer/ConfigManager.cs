/*
 * Declares, through IIOP.NET attributes, the remote interface for three things: getting a config
 * repository, reading a backup out as a BlobIterator and feeding a BlobIterator back in through
 * Restore.
 */
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;


namespace garvito.ru.InfraServer
{
    [InterfaceType(IdlTypeInterface.ConcreteInterface)]
    [RepositoryID("IDL:garvito.ru/InfraServer/ConfigManager:1.0")]
    public interface ConfigManager : Ch.Elca.Iiop.Idl.IIdlEntity {

        [FromIdlName("ConfigRepository")]
        [ThrowsIdlException(typeof(ConfigManager_package.XLockedForRestoring))]
        _New.ConfigRepository ConfigRepository()
            ;

        [FromIdlName("Backup")]
        [ThrowsIdlException(typeof(ConfigManager_package.XLockedForRestoring))]
        [ThrowsIdlException(typeof(ConfigManager_package.XFailed))]
        BlobIterator Backup()
            ;

        /// <summary>
        /// Restore declares only XFailed, not XLockedForRestoring.
        /// </summary>
        [FromIdlName("Restore")]
        [ThrowsIdlException(typeof(ConfigManager_package.XFailed))]
        void Restore(BlobIterator it)
            ;
    }
}
