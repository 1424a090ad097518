/*
 * Gateway that every command receives in Execute. It exposes the connected root, host selection,
 * local configuration updates, authentication and replication jobs, and it also acts as a change
 * observer and is disposable.
 */
using System;
using System.Collections.Generic;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl;
using lorvivio.Parsers;
using lorvivio.Utility;

namespace lorvivio.Interfaces
{
    public interface IBusinessLayerProvider : IChangesObserver, IDisposable
    {
        IRoot Root { get; set; }
        string CurrentHost { get; set; }
        string LoggerLevel { get; set; }
        bool NeedLoadConfiguration { get; }
        void BeginUpdateLocalConfig(ParsedCommandResult command);
        void EndUpdateLocalConfig(CommandResult result);
        bool FlushLocalConfig();
        IUserSession Authenticate( string name, string password );
        /// <summary>
        /// The start replication command treats a null return as an existing job, and the returned
        /// ticket is what StopReplication and TryGetReplicationProgress take.
        /// </summary>
        int? StartReplication(IOfflineAnaliticsSupported provider, DateTime beginTime, DateTime endTime);
        bool StopReplication(int token);
        bool TryGetReplicationProgress( int token, bool updateCache, out ImportProgressInfo progress );
        void DeferRemovingArchiveFiles( string archiveName, IEnumerable<RemoteFile> files );
    }
}
