/*
 * Buffers configuration changesets and service start, stop and restart requests while a
 * transaction is open, and applies them together on Commit. Between Begin and Commit or Rollback,
 * the TryAdd methods record local changesets per host, shared changesets per role, execution
 * manager requests and custom data. The TryGet methods answer from the buffered changes after
 * consolidating them. When no transaction is active they return false or hand back the input.
 * Commit stops services, commits local repositories in parallel and shared ones in turn, then
 * restarts and starts services, and always clears the buffers. Every public member that touches
 * state takes _stateGuard, so additions wait while a commit runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.InfraServer;
using ConfiguratorInterface;
using ConfigRepository = garvito.ru.InfraServer._New.ConfigRepository;
using omg.org.CosNaming;
using garvito.ru.InfraServer._New;
using System.Threading;
using System.Diagnostics;
using ConfigManager = garvito.ru.InfraServer.ConfigManager;

namespace GuiClient
{
    public sealed class SingleCommitTransaction : IConfiguartionTransaction
    {
        #region Private fields

        /// <summary>
        /// Serves both as the number of commit attempts per repository and as the retry limit for
        /// execution manager calls.
        /// </summary>
        private const int MAX_ATTEMPTS_TO_EXECUTE = 5;

        private readonly object _stateGuard = new object();

        /// <summary>
        /// Resolves remote objects by path. It is used to reach the execution manager and the local
        /// and shared config managers.
        /// </summary>
        private readonly IContainer _container;

        private bool _isTransactionActive = false;

        /// <summary>
        /// Keyed by host name, with a null or empty host stored under "". Each list holds
        /// changesets in the order they were added; consolidation is deferred to reads and commit.
        /// </summary>
        private readonly Dictionary<string, List<SChangeSet>> _localChanges = new Dictionary<string, List<SChangeSet>>();

        /// <summary>
        /// Keyed by role name exactly as given, without the empty-string mapping used for host
        /// names.
        /// </summary>
        private readonly Dictionary<string, List<SChangeSet>> _sharedChanges = new Dictionary<string, List<SChangeSet>>();

        private ExecMgrOperationQuene _execMgrOperations = new ExecMgrOperationQuene();

        /// <summary>
        /// Holds, per id, every item passed to TryAddCustomData during the current transaction.
        /// </summary>
        private readonly Dictionary<string, List<object>> _customDataHolder = new Dictionary<string, List<object>>();

        #endregion

        #region Constructor

        public SingleCommitTransaction( IContainer container )
        {
            _container = container;
        }

        #endregion

        #region IConfiguartionTransaction implmentation

        #region Public properties

        public bool IsSingleCommitTransactionActivated
        {
            get { return _isTransactionActive; }
        }

        #endregion

        #region Public events

        public event EventHandler SingleTransactionCommited;

        #endregion

        #region Public methods

        /// <summary>
        /// Starting a second transaction before Commit or Rollback throws. Only clearState resets
        /// the flag.
        /// </summary>
        public void Begin()
        {
            lock ( _stateGuard )
            {
                if ( _isTransactionActive )
                {
                    throw new InvalidOperationException( "Transaction is already started !" );
                }

                _isTransactionActive = true;
            }
        }

        /// <summary>
        /// The active check sits inside the try, so the finally clears the buffers even when Commit
        /// is called without Begin.
        /// </summary>
        public void Commit()
        {
            lock ( _stateGuard )
            {
                try
                {
                    Log.Info( "[SingleCommitTransaction] Start applying deferred changes..." );
                    if ( !_isTransactionActive )
                    {
                        throw new InvalidOperationException( "Transaction is not started !" );
                    }

                    var stopWatch = Stopwatch.StartNew();

                    // The execution manager proxy is reached through a factory handed to Robust.
                    // The stop, restart and start helpers all share this instance through
                    // executeDelegate.
                    var execManager = new Robust<ExecutionManager>(
                        () => _container.FindExternalObject( "ExecutionManager/ExecutionManager" ) as ExecutionManager );

                    // Operations are consolidated once, before any step runs, so all four steps
                    // and the failure path work from the same lists.
                    ExecMgrOperationQuene.Result operations = _execMgrOperations.GetOperations();

                    #region Step I: Stop concerned objects

                    // Stop failures are only logged by executeStopOperations, so the commit goes
                    // ahead even if some services could not be stopped.
                    executeStopOperations( execManager, operations.StopOperations );

                    #endregion

                    #region Step II: Commit deferred changes

                    try
                    {
                    // 3. Make commit to local databases
                    bool failed = false;
                    // Hosts are committed concurrently. Any failing host sets the flag, and once
                    // all hosts have finished a single exception is raised. Each host's own error
                    // has already been logged by commitLocalChanges.
                    Parallel.ForEach( _localChanges, entry =>
                        {
                            try
                            { commitLocalChanges( entry.Key, entry.Value ); }
                            catch ( Exception )
                            { failed = true; }
                        } );

                    if ( failed )
                    { throw new ApplicationException( "Local repository changes commit Failed!" ); }

                    // 4. Make commit to shared database
                    foreach ( var sharedChangesByRole in _sharedChanges )
                    {
                        // Shared changes are committed one role at a time, and only after every
                        // local commit has succeeded. The first failing role ends the loop.
                        commitSharedChanges( sharedChangesByRole.Key, sharedChangesByRole.Value );
                    }
                    }
                    catch
                    {
                        executeRestartOperations( execManager, operations.RestartOperations );
                        executeStartOperations( execManager, operations.StartOperations );
                        throw;
                    }

                    #endregion

                    #region Step III: Execute other execution manager commands

                    executeRestartOperations( execManager, operations.RestartOperations );

                    #endregion

                    #region Step IV: Start concerned objects
                    executeStartOperations( execManager, operations.StartOperations );

                    #endregion

                    clearState();
                    stopWatch.Stop();

                    Log.Info( "[SingleCommitTransaction] Applying changes is finished! Elapsed {0}", stopWatch.Elapsed );
                }
                finally
                {
                    // Runs on success as well as failure, so buffers and the active flag are
                    // discarded even when a step throws.
                    clearState();
                }
                // Reached only when the try block completes, so subscribers hear only about
                // successful commits. They are notified while the lock is still held.
                EventCallHelper.Call( SingleTransactionCommited, this );
            }
        }

        /// <summary>
        /// Discards all buffered data and ends the transaction without contacting any service. It
        /// does not require an active transaction.
        /// </summary>
        public void Rollback()
        {
            lock ( _stateGuard )
            {
                clearState();
            }
        }

        public bool TryAddLocalChangeSet( string hostName, SChangeSet changeset )
        {
            lock ( _stateGuard )
            {
                // This runs before the active check, so changes with an empty version id are
                // logged even when they are rejected.
                if ( changeset.Modified.Any( p => string.IsNullOrEmpty( p.Version.Id ) ) )
                { Log.Info( "Detected change with null revision" ); }

                if ( !_isTransactionActive )
                { return false; }

                // Null and empty host names share the "" key. commitLocalChanges maps that key to
                // the ConfigManagement/Manager path with no host prefix.
                var hostNameKey = string.IsNullOrEmpty( hostName ) ? "" : hostName;

                if ( !_localChanges.ContainsKey( hostNameKey ) )
                {
                    _localChanges[hostNameKey] = new List<SChangeSet>();
                }
                _localChanges[hostNameKey].Add( changeset );
                return true;
            }
        }

        /// <summary>
        /// Returns the latest buffered packet for serviceName on that host, derived from all of the
        /// host's changesets. getChangeSet throws InvalidOperationException if the last buffered
        /// change removed the object.
        /// </summary>
        public bool TryGetLocalChangeSet( string hostName, NameComponent[] serviceName, out SConfigPacket packet )
        {
            packet = ConfigPacket.Empty();

            lock ( _stateGuard )
            {
                if ( !_isTransactionActive )
                { return false; }

                var hostNameKey = string.IsNullOrEmpty( hostName ) ? "" : hostName;

                if ( !_localChanges.ContainsKey( hostNameKey ) )
                { return false; }

                return getChangeSet( serviceName, _localChanges[hostNameKey], out packet );
            }
        }

        public bool TryGetSharedChangeSet( string roleName, NameComponent[] serviceName, out SConfigPacket packet )
        {
            packet = ConfigPacket.Empty();

            lock ( _stateGuard )
            {
                if ( !_isTransactionActive )
                { return false; }

                if ( !_sharedChanges.ContainsKey( roleName ) )
                { return false; }

                // Same lookup as for local changes, but over the changesets buffered for the role.
                return getChangeSet( serviceName, _sharedChanges[roleName], out packet );
            }
        }

        public bool TryAddSharedChangeSet( string roleName, SChangeSet changeset )
        {
            lock ( _stateGuard )
            {
                if ( !_isTransactionActive )
                {
                    return false;
                }

                if ( !_sharedChanges.ContainsKey( roleName ) )
                {
                    _sharedChanges[roleName] = new List<SChangeSet>();
                }
                _sharedChanges[roleName].Add( changeset );

                return true;
            }
        }

        public bool TryAddStopOperation( NameComponent[] theName, bool withDependencies )
        {
            lock ( _stateGuard )
            {
                if ( !_isTransactionActive )
                { return false; }

                // Requests are keyed by the string form of the parsed name. TryGetServiceStatus is
                // queried with that string, and convert parses it back for the execution manager.
                _execMgrOperations.AddOperation( ObjectName.Parse( theName ).ToString(), ExecManagerOperation.Stop );
                return true;
            }
        }

        public bool TryAddStartOperation( NameComponent[] theName, bool withDependencies )
        {
            lock ( _stateGuard )
            {
                if ( !_isTransactionActive )
                { return false; }

                _execMgrOperations.AddOperation( ObjectName.Parse( theName ).ToString(), ExecManagerOperation.Start );
                return true;
            }
        }

        public bool TryAddRestartOperation( NameComponent[] theName )
        {
            lock ( _stateGuard )
            {
                if ( !_isTransactionActive )
                { return false; }

                _execMgrOperations.AddOperation( ObjectName.Parse( theName ).ToString(), ExecManagerOperation.Restart );
                return true;
            }
        }

        /// <summary>
        /// With no active transaction the input list is returned unchanged. Otherwise the items are
        /// appended under uniqueId, and the returned list holds every item collected for that id in
        /// this transaction. Items stored by a call with a different T come back as null because of
        /// the as cast.
        /// </summary>
        public List<T> TryAddCustomData<T>( string uniqueId, List<T> customData )
            where T : class
        {
            lock ( _stateGuard )
            {
                if ( !_isTransactionActive )
                { return customData; }
                if ( !_customDataHolder.ContainsKey( uniqueId ) )
                {
                    _customDataHolder.Add( uniqueId, new List<object>() );
                }

                foreach ( T info in customData )
                {
                    _customDataHolder[uniqueId].Add( info );
                }

                var returnList = new List<T>();
                foreach ( object customInfo in _customDataHolder[uniqueId] )
                {
                    returnList.Add( customInfo as T );
                }

                return returnList;
            }
        }

        public bool TryGetServiceStatus( string name, out ServiceStatus status )
        {
            status = ServiceStatus.Unknown;
            lock ( _stateGuard )
            {
                if ( !_isTransactionActive ) return false;
                // Reports the state the queued Start and Stop requests would leave the service in.
                // It returns false when there are none or no transaction is open.
                return _execMgrOperations.TryGetServiceStatus( name, out status );
            }
        }

        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// For each packet, builds a changeset holding only that packet in the slot chosen by
        /// changeSetMaker and stores it under the service's name. An existing entry is replaced, so
        /// the last change wins. A modification of an object already recorded as created stays a
        /// creation with the new content: Created A followed by Modified A' gives Created A'.
        /// </summary>
        private static void addChangesToObjectMap(Dictionary<string, SChangeSet> objectMap, SConfigPacket[] configPackets, 
            CreateChangeSet changeSetMaker
            )
        {
            foreach ( var configPacket in configPackets )
            {
                var key = ObjectName.Parse( configPacket.ServiceName ).ToString();
                // All three slots start as empty arrays, so commitChanges can concatenate them and
                // getChangeSet can test Length without null checks.
                var changeSet = new SChangeSet(new SConfigPacket[0], new SConfigPacket[0], new SConfigPacket[0] );
                changeSetMaker( ref changeSet, configPacket );
                
                if ( objectMap.ContainsKey( key ) )
                {
                    if ( objectMap[key].Created.Length != 0 && changeSet.Modified.Length != 0 )
                    { changeSet = new SChangeSet( changeSet.Modified, new SConfigPacket[0], new SConfigPacket[0] ); }
                    objectMap[key] = changeSet;
                }
                else
                {
                    objectMap.Add( key, changeSet );
                }
            }
        }

        /// <summary>
        /// Created is preferred over Modified. An unknown service returns false with an empty
        /// packet. An object whose last change was a removal makes the lookup throw instead of
        /// returning false.
        /// </summary>
        private static bool getChangeSet(NameComponent[] serviceName, List<SChangeSet> changesetList, out SConfigPacket packet )
        {
            packet = ConfigPacket.Empty();

            var objectMap = consolidateChanges( changesetList );

            SChangeSet changeSet;
            if ( !objectMap.TryGetValue( ObjectName.Parse( serviceName ).ToString(), out changeSet ) )
            { return false; }

            if ( changeSet.Created.Length != 0 )
            {
                packet = changeSet.Created[0];
                return true;
            }

            if ( changeSet.Modified.Length != 0 )
            {
                packet = changeSet.Modified[0];
                return true;
            }

            if ( changeSet.Removed.Length != 0 )
            { throw new InvalidOperationException( "This object is already deleted!" ); }
            
            return false;
        }

        /// <summary>
        /// Changesets are applied in order, and within one changeset created packets come first,
        /// then modified, then removed. So a later change, or a removal in the same changeset,
        /// overrides the earlier entry for that object.
        /// </summary>
        private static Dictionary<string, SChangeSet> consolidateChanges(IEnumerable<SChangeSet> changesetList)
        {
            var objectMap = new Dictionary<string, SChangeSet>();
            foreach ( var changeset in changesetList )
            {
                addChangesToObjectMap( objectMap, changeset.Created,
                    ( ref SChangeSet set, SConfigPacket packet ) => { set.Created = new[] { packet }; }
                );
                addChangesToObjectMap( objectMap, changeset.Modified,
                    ( ref SChangeSet set, SConfigPacket packet ) => { set.Modified = new[] { packet }; }
                );
                addChangesToObjectMap( objectMap, changeset.Removed,
                    ( ref SChangeSet set, SConfigPacket packet ) => { set.Removed = new[] { packet }; }
                );
            }

            return objectMap;
        }

        /// <summary>
        /// Consolidates the changesets, then sends all created, modified and removed packets as one
        /// changeset and polls until the repository reports a result. CONFLICT ends polling without
        /// completion and triggers another full attempt, up to MAX_ATTEMPTS_TO_EXECUTE. COMPLETE
        /// stops retrying. Any other state throws at once.
        /// </summary>
        private static void commitChanges( Robust<ConfigRepository> repository, IEnumerable<SChangeSet> changesetList, string repositoryName )
        {
            var objectMap = consolidateChanges( changesetList );

            var created = new List<SConfigPacket>();
            var modified = new List<SConfigPacket>();
            var removed = new List<SConfigPacket>();

            foreach ( var changeSet in objectMap.Values )
            {
                created.AddRange( changeSet.Created );
                modified.AddRange( changeSet.Modified );
                removed.AddRange( changeSet.Removed );
            }

            var isComplete = false;
            for ( var i = 0 ; i < MAX_ATTEMPTS_TO_EXECUTE ; i++ )
            {
                // Each attempt gets a fresh identifier, which is passed as the commit comment and
                // written to the logs.
                var comment = Guid.NewGuid().ToString();
                repository.ExecuteMethod( delegate( ConfigRepository repo )
                    {
                        var set = new SChangeSet( created.ToArray(), modified.ToArray(), removed.ToArray() );
                        Log.Info( "commitChanges called for commit: {0}", comment );

                        var commit_id = repo.CommitAsync( set, comment );

                        var errMsg = string.Empty;
                        var complete = ECommitAsyncState.ECOMMIT_ASYNC_IN_PROGRESS;
                        // The first wait between polls is 1.5 s; every later wait is 3 s.
                        int interval = 1500;
                        while ( complete == ECommitAsyncState.ECOMMIT_ASYNC_IN_PROGRESS )
                        {
                            complete = repo.CommitAsyncIsFinished( commit_id );

                            switch ( complete )
                            {
                                case ECommitAsyncState.ECOMMIT_ASYNC_IN_PROGRESS:
                                    Thread.Sleep( interval );
                                    interval = 3000;
                                    break;
                                case ECommitAsyncState.ECOMMIT_ASYNC_COMPLETE:
                                    break;
                                case ECommitAsyncState.ECOMMIT_ASYNC_CONFLICT:
                                    break;
                                default:
                                    {
                                        errMsg = string.Format(
                                            "Could not commit new configuration for {0}, an error occured: {1}",
                                            repositoryName, complete );
                                        Log.Error( errMsg );
                                        // A suspected override conflict raises
                                        // ApplicationException; every other error state raises
                                        // InvalidOperationException.
                                        if ( complete == ECommitAsyncState.ECOMMIT_ASYNC_OWERRIDE_CONFLICT_SUSPECTED )
                                        { throw new ApplicationException( errMsg ); }
                                        throw new InvalidOperationException( errMsg );
                                    }
                            }
                        }
                        if ( complete == ECommitAsyncState.ECOMMIT_ASYNC_COMPLETE )
                        { isComplete = true; }

                    }, delegate( Exception e )
                        {
                            Log.Error( e, "Could not commit [{0}] to repository an error occurred.", comment );
                            throw new InvalidOperationException( e.Message, e );
                        } );

                if ( isComplete )
                { break; }
            }

            // Reached when every attempt ended in a conflict.
            if ( !isComplete )
            { throw new InvalidOperationException( "Max attempt count reached! Can't commit changes." ); }
        }

        /// <summary>
        /// The repository comes from the host's config manager, or from the default path when
        /// hostname is empty. If the proxy cannot be found, the factory returns null.
        /// </summary>
        private void commitLocalChanges( string hostname, List<SChangeSet> changesetList )
        {
            Log.Info( "[SingleCommitTransaction] Commiting local changes for host {0} number of changes {1}", hostname,
                changesetList.Count );

            try
            {
                commitChanges( new Robust<ConfigRepository>( delegate
                    {
                        string path;
                        if ( !string.IsNullOrEmpty( hostname ) )
                        {
                            path = string.Format( "hosts/{0}/ConfigManagement/Manager", hostname );
                        }
                        else
                        {
                            path = "ConfigManagement/Manager";
                        }

                        var proxy = _container.FindExternalObject( path ) as ConfigManager;
                        ConfigRepository ret = null;

                        if ( proxy != null )
                        {
                            ret = proxy.ConfigRepository();
                        }

                        return ret;
                    } ), changesetList, hostname );
            }
            catch ( Exception e )
            {
                // Any failure, including exhausted attempts, is logged with its cause and replaced
                // by an ApplicationException naming the host. Commit's parallel loop only records
                // that a failure happened.
                Log.Error( e, "[SingleCommitTransaction] Committing local changes for host '{0}' failed",
                    hostname );
                throw new ApplicationException( "Failed commit changes for host " + hostname + "!" );
            }
        }

        /// <summary>
        /// The repository is taken from the shared database manager's GUI manager for this role.
        /// Failures are logged and replaced by a generic ApplicationException, which ends Commit's
        /// shared loop.
        /// </summary>
        private void commitSharedChanges( string roleName, List<SChangeSet> changesetList )
        {
            Log.Info( "[SingleCommitTransaction] Committing shared changes for role '{0}' number of changes {1}", roleName,
                changesetList.Count );

            try
            {
                commitChanges(
                    new Robust<ConfigRepository>( () => ( ( _container.FindExternalObject( "SharedDatabaseManagement/Manager" ) as SharedDatabaseManager )
                        .GetGuiManager().GetConfigRepository(roleName, 0) ) ), changesetList, roleName );
            }
            catch ( Exception e )
            {
                Log.Error( e, "[SingleCommitTransaction] Committing shared changes for role '{0}' failed", roleName );
                throw new ApplicationException( "Failed commit to SharedDB!" );
            }
        }

        /// <summary>
        /// Turns the string keys from the operation queue back into CosNaming names for the
        /// execution manager.
        /// </summary>
        private static NameComponent[][] convert(IEnumerable<string> services)
        {
            List<NameComponent[]> result = new List<NameComponent[]>();
            foreach ( string serviceName in services )
            {
                result.Add( ObjectName.Parse( serviceName ).ToCosName() );
            }
            return result.ToArray();
        }

        /// <summary>
        /// An empty list returns without contacting the execution manager. Errors escaping
        /// executeDelegate are logged as warnings and swallowed, so Commit continues.
        /// </summary>
        private static void executeStopOperations( Robust<ExecutionManager> execManager, List<string> stopObjectsList )
        {
            if ( stopObjectsList.Count == 0 )
            { return; }
            try
            {
                Log.Info( "[SingleCommitTransaction] Stopping all services: ..." );

                executeDelegate( execManager, delegate( garvito.ru.InfraServer.ExecutionManager manager )
                    {
                        manager.StopServices( convert( stopObjectsList ) );
                    } );

                Log.Info( "[SingleCommitTransaction] Stopping all services: DONE" );
            }
            catch ( Exception ex )
            {
                Log.Warn( "[SingleCommitTransaction] Stopping all services: {0}", ex.Message );
            }
        }

        private static void executeStartOperations(Robust<ExecutionManager> execManager, List<string> startObjectsList)
        {
            // Same pattern as the stop helper: skipped when empty, and failures only logged.
            if ( startObjectsList.Count == 0 )
            { return; }

            try
            {
                Log.Info( "[SingleCommitTransaction] Starting all services: ..." );

                executeDelegate( execManager, delegate( garvito.ru.InfraServer.ExecutionManager manager )
                    {
                        manager.StartServices( convert( startObjectsList ) );
                    } );

                Log.Info( "[SingleCommitTransaction] Starting all services: DONE" );
            }
            catch ( Exception ex )
            {
                Log.Warn( "[SingleCommitTransaction] Starting all services: {0}", ex.Message );
            }
        }

        private static void executeRestartOperations(Robust<ExecutionManager> execManager, List<string> restartObjectsList)
        {
            // Same pattern as the stop helper: skipped when empty, and failures only logged.
            if ( restartObjectsList.Count == 0 )
            { return; }

            try
            {
                Log.Info( "[SingleCommitTransaction] Restarting requested services: ..." );

                executeDelegate( execManager, delegate( garvito.ru.InfraServer.ExecutionManager manager )
                    {
                        manager.RestartServices( convert( restartObjectsList ) );
                    } );

                Log.Info( "[SingleCommitTransaction] Restarting all services: DONE" );
            }
            catch ( Exception ex )
            {
                Log.Warn( "[SingleCommitTransaction] Restarting all services: {0}", ex.Message );
            }
        }

        /// <summary>
        /// Repeats the operation while the error handler records an exception. Only failures count
        /// toward the MAX_ATTEMPTS_TO_EXECUTE limit. OperationFailed, InvalidName, network
        /// connection problems and CORBA TIMEOUT are logged and leave exception null, which ends
        /// the loop without a retry. Any other error triggers another attempt. After the last
        /// attempt the loop exits without rethrowing.
        /// </summary>
        private static void executeDelegate(Robust<ExecutionManager> manager, Robust<ExecutionManager>.ExecuteMethodDelegate operation)
        {
            int attempts = 0;
            Exception exception;
            do
            {
                exception = null;

                manager.ExecuteMethod( operation,
                    delegate( Exception ex )
                        {
                            attempts++;

                            Log.Info( ex, "[SingleCommitTransaction] Could not execute operation an error occurred" );

                            if ( ex is garvito.ru.InfraServer.ExecutionManager_package.OperationFailed || ex is InvalidName || NetworkConnectionException.IsNetworkConnectionProblem( ex ) )
                            {
                                return;
                            }

                            if ( ex is omg.org.CORBA.TIMEOUT )
                            {
                                Log.Warn( "[SingleCommitTransaction] CORBA.TIMEOUT during ExecutionManager operation." );
                                return;
                            }

                            exception = ex;
                        } );
            } while ( exception != null && attempts < MAX_ATTEMPTS_TO_EXECUTE );
        }

        /// <summary>
        /// Called with _stateGuard held. Ends the transaction and discards every buffer, including
        /// the queued execution manager requests.
        /// </summary>
        private void clearState()
        {
            _isTransactionActive = false;
            _localChanges.Clear();
            _sharedChanges.Clear();
            _customDataHolder.Clear();
            _execMgrOperations.Clear();
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// The changeset is passed by ref so that each lambda's assignment to one slot reaches the
        /// caller's local changeSet variable.
        /// </summary>
        delegate void CreateChangeSet( ref SChangeSet changeset, SConfigPacket packet );

        #endregion
    }
}
