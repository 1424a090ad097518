/*
 * Stores key/value records in a shared configuration repository, filing each key under a "roles/"
 * prefix plus an optional parent segment and stripping that prefix when names come back. Every
 * repository call runs through a Robust wrapper built from a factory that resolves the shared
 * database manager. Each failure is logged and rethrown as ApplicationException, or as XConflict
 * when a commit is rejected. Repository change notifications are filtered by prefix, passed
 * through a timestamp cache and raised as RecordChanged. The constructor subscribes to those
 * notifications and Dispose unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonNotification;
using omg.org.CosNaming;
using garvito.ngp.BusinessLayer.SharedKeyValue;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer._New;
using ConfigRepository = garvito.ru.InfraServer._New.ConfigRepository;
using garvito.ru.Notification;
using Guid = System.Guid;
using ConfigRepository_package = garvito.ru.InfraServer._New.ConfigRepository_package;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class SharedKVStorageImpl : IStorage, IDisposable
    {
        internal static string NGP_SERVICES_SETTINGS_SHARED_DATABASE_SECTION_NAME = "NgpServicesSettings";
        private Host _host;
        private Robust<ConfigRepository> _repository;
        /// <summary>
        /// An item's change event is raised only when Cache returns true for its name and
        /// timestamp.
        /// </summary>
        private TimestampCache _timestampCache = new TimestampCache();
        /// <summary>
        /// Built once in the constructor, for example parent "p" gives "roles/p/" and a null or
        /// empty parent gives "roles/". Every key conversion in both directions depends on it.
        /// </summary>
        private string _prefix;
        private const string ROLE_NAME_PREFIX = "roles/";
        public SharedKVStorageImpl(Host host, string parent)
        {
            _host = host;
            _repository = new Robust<ConfigRepository>(() =>
            {
                // If the resolved object is not a SharedDatabaseManager, the as cast yields null.
                var sharedDatabase = _host.AdminHelper.ResolveObject("SharedDatabaseManagement/Manager") as SharedDatabaseManager;
                return sharedDatabase.GetSharedRepository();
            });

            _prefix = ROLE_NAME_PREFIX + (string.IsNullOrEmpty(parent) ? string.Empty : string.Format("{0}/", parent));

            // This handler keeps the instance referenced by the event consumer until Dispose
            // removes it.
            _host.InfraServerEvents.Consumer.Receive += onEvent;
        }

        public IEnumerable<Record> Get(IEnumerable<string> keys)
        {
            // Each key is prefixed before parsing, so with prefix "roles/p/" the key "a/b" is
            // looked up as "roles/p/a/b".
            var names = keys.Select(name => toRolesName(name)).ToArray();
            return loadRecords(names);
        }

        public IEnumerable<Record> GetIfChanged(IEnumerable<RecordInfo> recInfo)
        {
            // A null Revision is sent as an empty version string. The query stays lazy until
            // ToArray runs inside the repository action.
            var packetsInfo = recInfo.Select(r => new SConfigPacketInfo(
                new SPacketVersion(r.Revision ?? string.Empty),
                toRolesName(r.Key)));

            SConfigPacket[] packets = new SConfigPacket[0];
            _repository.ExecuteMethod(
                (repo) =>
                {
                    packets = repo.GetChangedConfig(packetsInfo.ToArray(), 1);
                },
                (e) =>
                {
                    Log.Error(e, "Could not get records an error occurred.");
                    throw new ApplicationException("Can't load config", e);
                });

            // Only packets the repository returns are mapped, and their names are turned back into
            // unprefixed keys.
            var res = packets.Select(p =>
                    new Record
                    {
                        Key = fromRolesName(p.ServiceName),
                        Value = p.Main.Data,
                        Revision = p.Version.Id ?? string.Empty
                    });
            // ToList runs the mapping now, inside this call, rather than when the caller
            // enumerates.
            return res.ToList();
        }

        /// <summary>
        /// Lists every repository name and keeps those under this instance's prefix. Names that
        /// fail to parse are dropped by hasSamePrefix rather than aborting the listing.
        /// </summary>
        private IEnumerable<NameComponent[]> getAllNames()
        {
            var res = new List<NameComponent[]>();
            NameComponent[][] names = null;
            _repository.ExecuteMethod(
                (repo) =>
                {
                    Log.Debug("getAllNames. Repo is null: {0}", repo == null);
                    names = repo.GetAllNames();
                    Log.Debug("getAllNames. Names extracted from repo, count: {0}", names.Length);
                },
                (e) =>
                {
                    Log.Error(e, "Could not get record names an error occurred.");
                    throw new ApplicationException("Can't load config names", e);
                });

            foreach (var n in names)
            {
                if (hasSamePrefix(n))
                {
                    res.Add(n);
                }
            }
            return res;
        }


        /// <summary>
        /// Loads every record under the prefix with two repository calls: one lists the names, the
        /// other fetches the packets.
        /// </summary>
        public IEnumerable<Record> Get()
        {
            return loadRecords(getAllNames().ToArray());
        }

        public IEnumerable<RecordInfo> GetRevisions(IEnumerable<string> keys)
        {
            // Fetches packets with a different second argument than loadRecords and reads only
            // name and version, so no Value is returned.
            var cosObjects = keys.Select(name => toRolesName(name)).ToArray();
            SConfigPacket[] packets = new SConfigPacket[0];
            _repository.ExecuteMethod(
                (repo) =>
                {
                    packets = repo.GetSeveralConfigParts(cosObjects, 0);
                },
                (e) =>
                {
                    Log.Error(e, "Could not get records info an error occurred.");
                    throw new ApplicationException("Can't load config", e);
                });

            var res = packets.Select(p =>
                    new RecordInfo
                    {
                        Key = fromRolesName(p.ServiceName),
                        Revision = p.Version.Id ?? string.Empty
                    });
            return res.ToList();
        }

        public IEnumerable<RecordInfo> Commit(IEnumerable<Record> set, IEnumerable<RecordInfo> remove)
        {
            // Records to set are sent as Created and entries to remove as Removed. Modified is
            // always empty.
            SChangeSet changeset = new SChangeSet
            {
                Created = toConfigPackets(set),
                Removed = toConfigPackets(remove),
                Modified = new SConfigPacket[0]
            };

            IEnumerable<RecordInfo> result = null;
            // A fresh GUID serves as the commit comment and appears in both the info and error
            // logs, tying the log lines of one commit together.
            string comment = Guid.NewGuid().ToString();
            _repository.ExecuteMethod(
                (repo) =>
                {
                    Log.Info("SharedKeyValueStorage.Commit called for commit: {0}", comment);
                    var res = repo.Commit(changeset, comment);
                    result = res.ChangedPackets.Select(p => new RecordInfo
                    {
                        Key = fromRolesName(p.ServiceName),
                        Revision = p.Version.Id ?? string.Empty
                    });
                },
                (e) =>
                {
                    Log.Error(e, "Could not commit [{0}] to SharedKVStorageImpl an error occurred.", comment);
                    // Retry and inconsistent-changeset rejections become XConflict, so callers can
                    // tell a conflicting change apart from other commit failures.
                    if (e is ConfigRepository_package.XRetry || e is ConfigRepository_package.XInconsistentChangeSet)
                    {
                        throw new XConflict("Server rejected provided changes.", e);
                    }

                    throw new ApplicationException("Commit failed", e);
                });

            // The Select built inside the action is lazy, and it is materialized here.
            return result.ToList();
        }

        public event EventHandler<RecordChangedEventArgs> RecordChanged;

        private delegate SConfigPacket Converter(Record r);

        /// <summary>
        /// Exceptions while unsubscribing are logged as a warning and swallowed, so Dispose does
        /// not throw for them.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_host.InfraServerEvents != null)
                    _host.InfraServerEvents.Consumer.Receive -= onEvent;
            }
            catch (Exception e)
            {
                Log.Warn("Error during dispose of SharedKvStorage {0}", e);
            }
        }

        /// <summary>
        /// With prefix "roles/p/", the name "roles/p/x" becomes "x". A name without the prefix is
        /// returned whole.
        /// </summary>
        private string fromRolesName(NameComponent[] serviceName)
        {
            var res = ObjectName.Parse(serviceName).ToString();
            if (res.StartsWith(_prefix))
            {
                res = res.Remove(0, _prefix.Length);
            }
            return res;
        }

        private SConfigPacket[] toConfigPackets(IEnumerable<Record> records)
        {
            Converter convert = (r) =>
            {
                SConfigPacket packet = GuiClient.ConfigPacket.Empty();
                packet.ServiceName = toRolesName(r.Key);
                packet.Mask = /*SConfigAspects.eStamp*/1;
                packet.Version.Id = r.Revision;
                // A null Value is sent as an empty byte array.
                packet.Main.Data = r.Value ?? new byte[] { };
                return packet;
            };
            return records.Select(rec => convert(rec)).ToArray();
        }


        private delegate SConfigPacket InfoConverter(RecordInfo r);

        /// <summary>
        /// Builds removal packets that carry only name and revision. The mask combines all four
        /// aspects, giving 15.
        /// </summary>
        private SConfigPacket[] toConfigPackets(IEnumerable<RecordInfo> records)
        {
            InfoConverter convert = (r) =>
            {
                SConfigPacket packet = GuiClient.ConfigPacket.Empty();
                packet.ServiceName = toRolesName(r.Key);
                packet.Mask = /*SConfigAspects.eStamp*/1 | /*SConfigAspects.eMain*/2 | 
                              /*SConfigAspects.eAccess*/4 | /*SConfigAspects.eMeta*/8;
                packet.Version.Id = r.Revision;
                return packet;
            };
            return records.Select(rec => convert(rec)).ToArray();
        }

        private NameComponent[] toRolesName(string name)
        {
            // Plain concatenation works only because the prefix always ends in "/".
            return ObjectName.Parse(_prefix + name).ToCosName();
        }

        private bool hasSamePrefix(NameComponent[] n)
        {
            try
            {
                // Returns false for names parsed from outside this prefix, and also when parsing
                // throws.
                return ObjectName.Parse(n).ToString().StartsWith(_prefix);
            }
            catch(Exception e)
            {
                Log.Error(e, "hasSamePrefix. Error while ObjectName parsing. Name: {0}, prefix: {3}, error_type: {1}, message: {2}", nameComponentToString(n),  e.GetType().ToString(), e.Message, _prefix);
                return false;
            }
        }

        /// <summary>
        /// Used only in log text. For example, two components give "count:2; ;
        /// &lt;id:..,kind:..&gt;; &lt;id:..,kind:..&gt;". A null array gives an empty string.
        /// </summary>
        private string nameComponentToString(NameComponent[] name)
        {
            if(name != null)
            {
                string str = string.Format("count:{0}; ", name.Length);
                foreach(var c in name)
                {
                    str = string.Format("{0}; <id:{1}, kind:{2}>", str, c.id, c.kind);
                }
                return str;
            }
            Log.Debug("null name component detected!");
            return String.Empty;
        }

        private IEnumerable<Record> loadRecords(NameComponent[][] cosObjects)
        {
            SConfigPacket[] packets = new SConfigPacket[0];
            _repository.ExecuteMethod(
                (repo) =>
                {
                    packets = repo.GetSeveralConfigParts(cosObjects, 1);
                },
                (e) =>
                {
                    Log.Error(e, "Could not get records an error occurred.");
                    throw new ApplicationException("Can't load config", e);
                });

            var res = packets.Select(p =>
                    new Record
                    {
                         
                        Key = fromRolesName(p.ServiceName),
                        Value = p.Main.Data,
                        Revision = p.Version.Id ?? string.Empty
                    });
            return res.ToList();
        }


        private void sendEvents(string name, EChange change, string revision)
        {
            // Copying the delegate to a local means the null check and the call see the same
            // handler list.
            var e = RecordChanged;
            if (e != null)
                e(this, new RecordChangedEventArgs(name, change, revision));
        }

        /// <summary>
        /// Handles only SItemStatus bodies whose item name starts with the prefix. Statuses other
        /// than added, deleted and modified produce no event.
        /// </summary>
        private void onEvent(object sender, _Event[] events)
        {
            foreach (var @event in events)
            {
                var body = @event.Body;
                if (body is SItemStatus)
                {
                    var status = (SItemStatus)body;
                    if (status.ItemName.StartsWith(_prefix))
                    {
                        EChange? change = null;
                        if (status.Status == EStatus.added) change = EChange.add;
                        if (status.Status == EStatus.deleted) change = EChange.delete;
                        if (status.Status == EStatus.modified) change = EChange.modify;

                        // The null check comes first, so unmapped statuses never reach the cache.
                        // The timestamp is parsed as POSIX time.
                        if (change != null && _timestampCache.Cache(status.ItemName, Utils.ParsePosixTime(status.Timestamp)))
                        {
                            // Strips the prefix so subscribers receive the same unprefixed key
                            // used by Get and Commit.
                            var name = status.ItemName.Remove(0, _prefix.Length).ToString();
                            Log.Debug("Sending change event key:{0} timestamp:{1} revision:{2} changeType:{3}",
                                name, status.Timestamp, status.Changeset, change.Value.ToString());
                            sendEvents(name, change.Value, status.Changeset);
                        }
                    }
                }
            }
        }

        public IEnumerable<string> GetNames(bool stopOnSeparator)
        {
            // getAllNames runs immediately, but fromRolesName runs only when the result is
            // enumerated.
            var res = getAllNames().Select( n => fromRolesName(n));

            if (stopOnSeparator)
            {
                // Keeps the first path segment and removes duplicates, so "a/b", "a/c" and "d"
                // give "a" and "d".
                res = res.Select(s => s.Split('/')[0]).Distinct();
            }
            return res;
        }

        public bool IsEmpty()
        {
            // Decides emptiness by fetching the full name list and checking whether any name
            // carries the prefix.
            return !getAllNames().Any();
        }
    }
}
