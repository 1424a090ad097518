/*
 * Batches edits to a local configuration cache under one critical section taken from the root
 * object, and deletes archive files once their archive is reported removed. BeginUpdateLocalConfig
 * and EndUpdateLocalConfig are meant to bracket each command. Begin may flush the batch and then
 * opens the lock if it is not open, and End counts successful create, update and delete commands
 * toward the flush limit. FlushLocalConfig releases the lock and waits on the changes observer for
 * the changes registered through the Expect methods. Deferred archive files that cannot be removed
 * at once are retried on a timer, and replication calls are passed straight to the job collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Text.RegularExpressions;
using garvito.ngp.BusinessLayer;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl;
using lorvivio.Interfaces;
using lorvivio.Parsers;
using lorvivio.Utility;

namespace lorvivio.Domain
{
    /// <summary>
    /// Экземпляр BusinessLayer и всей сопутствующей инфраструктуры. 
    /// </summary>
    [Export(typeof(IBusinessLayerProvider)), PartCreationPolicy(CreationPolicy.Shared)]
    public class BusinessLayerProvider : IBusinessLayerProvider, IChangesObserver, IDisposable
    {
        /// <summary>
        /// Begin flushes once the count is greater than this value, so at most 501 successful
        /// cached operations build up before the next Begin flushes the batch.
        /// </summary>
        private const uint MAX_CACHED_OPERATION_COUNT = 500;
        /// <summary>
        /// Wait in milliseconds passed to WaitForChanges during a flush.
        /// </summary>
        private const int TIMEOUT_BETWEEN_CONFIG_CHANGES = 10 * 1000; // 10 sec 
        /// <summary>
        /// Used as both the due time and the period of the retry timer, in milliseconds.
        /// </summary>
        private const int REMOVING_BUSY_ARCHIVE_FILES_TIMEOUT = 10 * 1000; // 10 sec
        /// <summary>
        /// Each busy file gets this many retries; it is dropped after the last failed one.
        /// </summary>
        private const int REMOVING_BUSY_ARCHIVE_FILES_TRIES_COUNT = 5;
        /// <summary>
        /// Begin compares against this list after convertObjectType, with List.Contains, which is
        /// case-sensitive; commands for any other type are ignored completely.
        /// </summary>
        private readonly List<string> LOCAL_CONFIGURABLE_OBJECTS = new List<string> { "ipint", "devicenode", "gsmnotifier", "mailnotifier", "audionotifier", "archive", "binding", "analytics", "role" };
        /// <summary>
        /// Only these command names, matched case-sensitively, increase _cachedOperationCount.
        /// </summary>
        private readonly List<string> CACHED_OPERATION_COMMANDS = new List<string>() { "create", "update", "delete" };

        private IRoot _root;
        /// <summary>
        /// Successful cached operations since the lock was last released; FlushLocalConfig resets
        /// it only when it actually disposes a lock.
        /// </summary>
        private uint _cachedOperationCount;
        /// <summary>
        /// Set by Begin and read and cleared by End, so End counts nothing when Begin returned
        /// early.
        /// </summary>
        private ParsedCommandResult _commandToPerform;
        /// <summary>
        /// Non-null exactly while a batch is open.
        /// </summary>
        private IDisposable _configurationLock;

        /// <summary>
        /// Deferred files keyed by archive name; every access locks the dictionary itself.
        /// </summary>
        private readonly Dictionary<string, List<RemoteFile>> _archiveFilesToRemove = new Dictionary<string, List<RemoteFile>>();
        /// <summary>
        /// Local names of objects already updated in the current batch; each flush clears it.
        /// </summary>
        private HashSet<string> _notCommitedCommands = new HashSet<string>();
        /// <summary>
        /// Last command accepted by Begin, used by needFlushOnNewCommand; a flush does not clear
        /// it.
        /// </summary>
        private ParsedCommandResult _lastCommand;
        private ReplicationJobCollection _replicationJobCollection;
        private readonly ChangesObserver _changesObserver;

        /// <summary>
        /// Guards _busyArchiveFiles and _removeBusyArchiveFilesTimer between callers and timer
        /// threads.
        /// </summary>
        private readonly object _busyFilesLocker = new object();
        private readonly List<BusyRemoteFile> _busyArchiveFiles = new List<BusyRemoteFile>();
        private Timer _removeBusyArchiveFilesTimer;

        /// <summary>
        /// Pairs a file whose removal failed with the number of retries it has left.
        /// </summary>
        private class BusyRemoteFile
        {
            public BusyRemoteFile(RemoteFile file)
            {
                File = file;
                TriesLeft = REMOVING_BUSY_ARCHIVE_FILES_TRIES_COUNT;
            }

            public RemoteFile File { get; private set; }
            
            public int TriesLeft { get; set; }
        }

        /// <summary>
        /// Shared MEF part; NeedLoadConfiguration starts true so the first command loads
        /// configuration.
        /// </summary>
        [ImportingConstructor]
        public BusinessLayerProvider(ChangesObserver changesObserver, ReplicationJobCollection replicationJobCollection)
        {
            NeedLoadConfiguration = true;
            LoggerLevel = "OFF";

            _changesObserver = changesObserver;
            _replicationJobCollection = replicationJobCollection;
        }

        /// <summary>
        /// Устанавливает корневой объект для доступа к конфигурации. 
        /// </summary>
        public IRoot Root
        {
            get { return _root; }
            // The old root is unsubscribed and disposed before the field is replaced, because
            // unsubscribe reads _root; the new root is subscribed and the job collection state
            // loaded before it is stored.
            set
            {
                if (_root != null)
                {
                    unsubscribe();
                    _root.Dispose();
                    _root = null;
                }
                if (value != null)
                {
                    subscribe(value);
                    _replicationJobCollection.LoadCollectionState(value);
                }
                
                _root = value;
            }
        }

        /// <summary>
        /// Устанавливает хост, к которому идет подключение. 
        /// </summary>
        public string CurrentHost { get; set; }

        /// <summary>
        /// Устанавливает уровень логгирования. 
        /// </summary>
        public string LoggerLevel { get; set; }

        /// <summary>
        /// Выполняет операцию над локальной конфигурацией в кеше. 
        /// </summary>
        /// <param name="command">команда (create, delete, update, list...). </param>
        public void BeginUpdateLocalConfig(ParsedCommandResult command)
        {
            // Converted first so that detector and visualelement commands are checked as
            // analytics.
            var convertedObjectType = convertObjectType(command.ObjectType);
            if (Root == null || !LOCAL_CONFIGURABLE_OBJECTS.Contains(convertedObjectType)) return;
            
            // A list command closes the batch and is not recorded, so it never becomes
            // _lastCommand.
            if (command.CommandName.Equals("list", StringComparison.Ordinal))
            {
                FlushLocalConfig();
                return;
            }

            // запоминаем, чтобы после выполнения можно было узнать, выполнена ли команда успешно
            _commandToPerform = command;

            // чтобы гарантировать консистентность конфигурации в одной транзакции обслуживаем только один объект (sipint или unit) 
            if (needFlushOnNewCommand(command, convertedObjectType) || _cachedOperationCount > MAX_CACHED_OPERATION_COUNT)
            {
                // For example, after two "update ipint" commands an "update devicenode" command
                // differs in object type, so the open batch is released before the new command
                // starts one.
                FlushLocalConfig();
            }
            
            // Must run after the flush above, which clears _notCommitedCommands, so an object from
            // the previous batch is loaded again.
            checkIfNeedToLoadConfiguration(command, command.ObjectId);

            // The lock is created lazily by the first command after a flush and is held until the
            // next flush.
            if (_configurationLock == null)
            {
                _configurationLock = Root.CreateConfigCriticalSection();
            }
            
            // Stored after the flush check so that the next Begin compares against this command.
            _lastCommand = command;
        }

        /// <summary>
        /// Фиксирует изменения в локальном конфиге. 
        /// </summary>
        public void EndUpdateLocalConfig(CommandResult result)
        {
            // Failed commands and commands skipped by Begin leave the counter unchanged.
            if (result.Result == ECommandResult.Success && _commandToPerform != null && CACHED_OPERATION_COMMANDS.Contains(_commandToPerform.CommandName))
            {
                _cachedOperationCount++;
            }
            _commandToPerform = null;
        }

        /// <summary>
        /// Becomes false only for an update whose object was already updated in the current batch.
        /// </summary>
        public bool NeedLoadConfiguration { get; set; }

        private void checkIfNeedToLoadConfiguration(ParsedCommandResult command, string objectId)
        {
            // Only updates with an object id change the flag; other commands leave its previous
            // value.
            if (command.CommandName.Equals("update", StringComparison.Ordinal) && objectId != null)
            {
                 // заменил regex.escape на regex.unescape потому, что в текущей версии regex.escape преобразует строки вида "\u0442\u0435\u0441\u0442" в "\\u0442\\u0435\\u0441\\u0442" и в итоге regex.unescape возвращает "\u0442\u0435\u0441\u0442" вместо "тест"
                var unescapedObjectId = objectId;
                // An id wrapped in ^ and $ is treated as a regex: it is unescaped, then the
                // anchors are cut off, so "^cam\.1$" becomes "cam.1".
                if (objectId[0] == '^' && objectId[objectId.Length - 1] == '$')
                {
                    unescapedObjectId = Regex.Unescape(objectId);
                    unescapedObjectId = unescapedObjectId.Substring(1, unescapedObjectId.Length - 2);
                }
                var localName = CorbaHelpers.GetLocalName(unescapedObjectId);
                // A repeated update of the same local name within one batch does not need another
                // load.
                if (_notCommitedCommands.Contains(localName))
                {
                    NeedLoadConfiguration = false;
                    return;
                }
                NeedLoadConfiguration = true;
                _notCommitedCommands.Add(localName);
            }
        }

        /// <summary>
        /// Сбрасывает изменения локального конфига (кеша). 
        /// </summary>
        public bool FlushLocalConfig()
        {
            // Set and cleared even when no lock is open, so callers always see a reload as needed
            // after a flush.
            NeedLoadConfiguration = true;
            _notCommitedCommands.Clear();
            // Returns false when no batch was open, and the counter is left untouched.
            if (_configurationLock == null) return false;

            _configurationLock.Dispose();
            _configurationLock = null;
            _cachedOperationCount = 0;

            Log.Debug("Waiting for expected configuration changes...");
            // The wait result is only logged; the method returns true whether or not the expected
            // changes arrived within 10 seconds.
            if (_changesObserver.WaitForChanges(TIMEOUT_BETWEEN_CONFIG_CHANGES)) // ждем синхронизации перед сбросом состояния
            {
                Log.Debug("Expected changes successfuly made");
            }
            Log.Debug("Flushing configuration completed");
            return true;
        }

        /// <summary>
        /// Авторизирует пользователя в NVR. 
        /// </summary>
        /// <param name="name">логин. </param>
        /// <param name="password">пароль. </param>
        /// <returns>сессия пользователя в случае успеха или null. </returns>
        public IUserSession Authenticate(string name, string password)
        {
            // Returns null without a root, and also when the provider throws, after logging the
            // error.
            if (Root == null) return null;

            try
            {
                return Root.SecurityInfoProvider.Authenticate(name, password);
            }
            catch (Exception e)
            {
                Log.Error(e, "Authentication error");
            }
            return null;
        }

        /// <summary>
        /// Запускает импорт данных с узла. 
        /// </summary>
        /// <param name="provider">провайдер данных. </param>
        /// <param name="beginTime">время начала импорта. </param>
        /// <param name="endTime">время конца импорта. </param>
        public int? StartReplication(IOfflineAnaliticsSupported provider, DateTime beginTime, DateTime endTime)
        {
            // The nullable token comes from the job collection and is the value later passed to
            // StopReplication and TryGetReplicationProgress.
            return _replicationJobCollection.AddJob(provider, beginTime, endTime);
        }

        /// <summary>
        /// Останавливает импорт данных с узла. 
        /// </summary>
        /// <param name="token">токен. </param>
        /// <returns>true в случае успеха, false в противном случае. </returns>
        public bool StopReplication(int token)
        {
            return _replicationJobCollection.RemoveJob(token);
        }

        /// <summary>
        /// Получает данные о прогрессе выполнения задания импорта. 
        /// </summary>
        /// <param name="token">токен задания. </param>
        /// <param name="updateCache">если true, данные кеша будут обновлены. </param>
        /// <param name="progress">прогресс импорта. </param>
        /// <returns>true в случае успеха, false в противном случае. </returns>
        public bool TryGetReplicationProgress(int token, bool updateCache, out ImportProgressInfo progress)
        {
            return _replicationJobCollection.TryGetProgress(token, updateCache, out progress);
        }

        /// <summary>
        /// Expectations registered here and in the two methods below are what FlushLocalConfig
        /// waits for.
        /// </summary>
        public void ExpectUpdate(IServiceComponent component)
        {
            _changesObserver.ExpectUpdate(component);
        }

        public void ExpectCreate(IComponentContainer provider)
        {
            _changesObserver.ExpectCreate(provider);
        }

        public void ExpectRemove(IComponentContainer provider, int count)
        {
            _changesObserver.ExpectRemove(provider, count);
        }

        /// <summary>
        /// Files accumulate per archive name across calls and are only processed when that
        /// archive's ArchiveRemoved event fires.
        /// </summary>
        public void DeferRemovingArchiveFiles(string archiveName, IEnumerable<RemoteFile> files)
        {
            lock (_archiveFilesToRemove)
            {
                List<RemoteFile> list;
                if (!_archiveFilesToRemove.TryGetValue(archiveName, out list))
                {
                    list = new List<RemoteFile>();
                    _archiveFilesToRemove[archiveName] = list;
                }
                list.AddRange(files);
                Log.Debug("Defer removing archive {0} files {1}", archiveName, string.Join(",", files.Select(f => f.Name).ToList()));
            }
        }
        
        /// <summary>
        /// The retry timer is stopped first, then the handlers and the job collection are released,
        /// and finally any open batch is flushed and the root disposed through the Root setter.
        /// </summary>
        public void Dispose()
        {
            lock (_busyFilesLocker)
            {
                if (_removeBusyArchiveFilesTimer != null)
                {
                    _removeBusyArchiveFilesTimer.Dispose();
                    _removeBusyArchiveFilesTimer = null;
                }
            }
            unsubscribe();
            _replicationJobCollection.Dispose();
            _replicationJobCollection = null;
            
            if (Root != null)
            {
                FlushLocalConfig();
                Root = null;
            }
        }

        /// <summary>
        /// Matches case-insensitively; every other type string is returned unchanged.
        /// </summary>
        private string convertObjectType(string objectType)
        {
            if (objectType.Equals("detector", StringComparison.OrdinalIgnoreCase) ||
                objectType.Equals("visualelement", StringComparison.OrdinalIgnoreCase)) return "analytics";
            return objectType;
        }

        private bool needFlushOnNewCommand(ParsedCommandResult command, string convertedObjectType)
        {
            // The very first command never causes a flush.
            if (_lastCommand == null) return false;
            var lastConvertedObjectType = convertObjectType(_lastCommand.ObjectType);

            // если комманда разного типа
            if (!convertedObjectType.Equals(lastConvertedObjectType, StringComparison.OrdinalIgnoreCase) 
                || !command.CommandName.Equals(_lastCommand.CommandName, StringComparison.OrdinalIgnoreCase)) return true;

            // детекторы разных типов
            return _lastCommand.CommandName.Equals("create", StringComparison.Ordinal) &&
                   !string.IsNullOrEmpty(_lastCommand.ObjectType) && _lastCommand.ObjectType.Equals("detector", StringComparison.Ordinal) &&
                   !string.IsNullOrEmpty(command.ObjectType) && command.ObjectType.Equals("detector", StringComparison.Ordinal) && 
                   (!checkParamEquality(_lastCommand, command, "DetectorModule") || !checkParamEquality(_lastCommand, command, "DetectorType"));
        }

        /// <summary>
        /// Returns false when only one command has the parameter; otherwise it compares the two
        /// values with ordinal comparison.
        /// </summary>
        private static bool checkParamEquality(ParsedCommandResult lastCommand, ParsedCommandResult newCommand, string parameterName)
        {
            var val1 = string.Empty;
            var val2 = string.Empty;
            if (lastCommand.TryGetValue(parameterName, out val1) != newCommand.TryGetValue(parameterName, out val2)) return false;
            return string.Equals(val1, val2, StringComparison.Ordinal);
        }

        private void subscribe(IRoot root)
        {
            // Hooks host collection changes so that archive handlers are also attached to hosts
            // added later.
            root.Domain.Hosts.CollectionChanged += hostsOnCollectionChanged;

            foreach (IHost host in root.Domain.Hosts)
            {
                // Only archive collections implementing IArchiveRemovedNotifier can report
                // removals; other hosts are skipped.
                var archiveTypedColleciton = host.Archives as IArchiveRemovedNotifier;
                if (archiveTypedColleciton != null)
                {
                    archiveTypedColleciton.ArchiveRemoved += onArchiveRemoved;
                }
            }
        }

        private void unsubscribe()
        {
            // Nothing was subscribed without a root, so there is nothing to detach.
            if (_root == null) return;

            _root.Domain.Hosts.CollectionChanged -= hostsOnCollectionChanged;

            foreach (IHost host in _root.Domain.Hosts)
            {
                var archiveTypedColleciton = host.Archives as IArchiveRemovedNotifier;
                if (archiveTypedColleciton != null)
                {
                    archiveTypedColleciton.ArchiveRemoved -= onArchiveRemoved;
                }
            }
        }

        /// <summary>
        /// Keeps the archive handler attached to each host in the collection as hosts are added and
        /// removed.
        /// </summary>
        private void hostsOnCollectionChanged(object sender, CollectionChangeEventArgs collectionChangeEventArgs)
        {
            var host = collectionChangeEventArgs.Element as IHost;
            if (host == null)
            {
                Log.Error("Error while casting changed object to host");
                return;
            }
            var archiveTypedColleciton = host.Archives as IArchiveRemovedNotifier;
            if (archiveTypedColleciton == null) return;
            // Actions other than Add and Remove are ignored.
            if (collectionChangeEventArgs.Action == CollectionChangeAction.Add)
            {
                archiveTypedColleciton.ArchiveRemoved += onArchiveRemoved;
            } 
            else if (collectionChangeEventArgs.Action == CollectionChangeAction.Remove)
            {
                archiveTypedColleciton.ArchiveRemoved -= onArchiveRemoved;
            }
        }

        /// <summary>
        /// For the removed archive, each deferred file is removed from its parent, failures are
        /// queued for retry, and the entry is dropped in both cases.
        /// </summary>
        private void onArchiveRemoved(object sender, ArchiveRemovedEventArgs archiveRemovedEventArgs)
        {
            lock (_archiveFilesToRemove)
            {
                List<RemoteFile> files;
                if (_archiveFilesToRemove.TryGetValue(archiveRemovedEventArgs.ArchiveName, out files))
                {
                    files.ForEach(file =>
                        {
                            if (!file.Parent.Files.Remove(file))
                            {
                                Log.Debug("Archive file {0} is busy and will be removed later", file.Name);
                                // This takes _busyFilesLocker while the dictionary lock is still
                                // held, so the two locks are always taken in that order here.
                                addBusyArchiveFiles(file);
                            }
                            else
                            {
                                Log.Debug("Archive file {0} removed", file.Name);
                            }
                        });
                    
                    _archiveFilesToRemove.Remove(archiveRemovedEventArgs.ArchiveName);
                }
            }
        }

        private void addBusyArchiveFiles(RemoteFile file)
        {
            lock (_busyFilesLocker)
            {
                // A timer is created only if none is running, so a new busy file is first retried
                // 10 to 20 seconds later, depending on the timer's phase.
                _busyArchiveFiles.Add(new BusyRemoteFile(file));
                if (_removeBusyArchiveFilesTimer == null)
                {
                    _removeBusyArchiveFilesTimer = new Timer(removeBusyArchiveFilesTimerCallback, null, REMOVING_BUSY_ARCHIVE_FILES_TIMEOUT, REMOVING_BUSY_ARCHIVE_FILES_TIMEOUT);
                }
            }
        }

        private void removeBusyArchiveFilesTimerCallback(object state)
        {
            lock (_busyFilesLocker)
            {
                // Finished entries are collected and removed after the loop, because the list
                // cannot change while it is being enumerated.
                var successOrFailedAttemtFiles = new List<BusyRemoteFile>();
                foreach (var busyFile in _busyArchiveFiles)
                {
                    // Decremented before the attempt: starting from 5, a file that keeps failing
                    // reaches 0 on the fifth tick and is dropped after about 50 seconds.
                    busyFile.TriesLeft--;
                    if (busyFile.File.Parent.Files.Remove(busyFile.File))
                    {
                        Log.Debug("Archive file {0} successfuly removed", busyFile.File.Name);
                        successOrFailedAttemtFiles.Add(busyFile);
                    }
                    else if (busyFile.TriesLeft == 0)
                    {
                        Log.Debug("Can't remove archive file {0} after {1} tries", busyFile.File.Name, REMOVING_BUSY_ARCHIVE_FILES_TRIES_COUNT);
                        successOrFailedAttemtFiles.Add(busyFile);
                    }
                }
                
                successOrFailedAttemtFiles.ForEach(file => _busyArchiveFiles.Remove(file));

                // The timer is disposed once the list is empty, so the next busy file creates a
                // fresh one.
                if (!_busyArchiveFiles.Any() && _removeBusyArchiveFilesTimer != null)
                {
                    _removeBusyArchiveFilesTimer.Dispose();
                    _removeBusyArchiveFilesTimer = null;
                }
            }
        }
    }
}
