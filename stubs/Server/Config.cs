// Stand-in for the vendor server's configuration databases (garvito.ru.InfraServer._New.ConfigRepository,
// ConfigManager, SharedDatabaseManager, GuiManager): the node's local repository of objects and the
// shared (domain) database, each a dictionary of configuration packets by name with a revision counter.
// A commit checks the packets' versions, applies created, modified (only the parts in the mask) and
// removed packets at once, and raises an item status event for each (S_Added, S_Changed, S_Removed).
// A device object created on the node gets the parts its driver adds, and the offers of its nodes as it changes (Driver.cs).
// Local names are stored without their "hosts/<node>/" prefix (or "domains/<domain>/<node>/"), and events name them with it.
// The shared database's Global managers (timezones, groups) are in Global.cs; revisions and backups in Backup.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer._New;
using garvito.ru.InfraServer._New.ConfigRepository_package;
using garvito.ru.InfraServer.GuiManager_package;
using omg.org.CosNaming;
using ConfigRepository = garvito.ru.InfraServer._New.ConfigRepository;

namespace NgpServerStub
{
    public partial class ConfigRepo : Servant, ConfigRepository
    {
        private readonly Node _node;
        private readonly string _prefix;
        private readonly SortedDictionary<string, SConfigPacket> _packets = new SortedDictionary<string, SConfigPacket>();
        private readonly Dictionary<string, ECommitAsyncState> _commits = new Dictionary<string, ECommitAsyncState>();
        private int _revision;

        /// <param name="prefix">"hosts/&lt;node&gt;/" for the node's local repository, "" for the shared one.</param>
        public ConfigRepo(Node node, string prefix)
        {
            _node = node;
            _prefix = prefix;
        }

        private NameComponent[] Local(NameComponent[] name)
        {
            string key = Idl.Key(name);
            if (_prefix.Length > 0 && _node.DomainName != "" && key.StartsWith("domains/" + _node.DomainName + "/" + _node.Name + "/"))
                return name.Skip(3).ToArray();
            return _prefix.Length > 0 && key.StartsWith(_prefix) ? name.Skip(2).ToArray() : name;
        }

        public SConfigPacket[] Packets()
        {
            lock (_packets)
                return _packets.Values.ToArray();
        }

        public SIdSet Current
        {
            get { lock (_packets) return new SIdSet(_revision.ToString(), _revision); }
        }

        public NameComponent[][] GetAllNames()
        {
            lock (_packets)
                return _packets.Values.Select(p => p.ServiceName).ToArray();
        }

        public SConfigPacket GetConfig(NameComponent[] serviceName)
        {
            return GetConfigPart(serviceName, CONF_ALL.ConstVal);
        }

        /// <summary>The parts of the packet that the mask asks for; the others empty.</summary>
        public SConfigPacket GetConfigPart(NameComponent[] serviceName, int mask)
        {
            SConfigPacket stored;
            lock (_packets)
            {
                if (!_packets.TryGetValue(Idl.Key(Local(serviceName)), out stored))
                    throw new XNotFound();
            }
            SConfigPacket part = Idl.Fill(new SConfigPacket { Version = stored.Version, ServiceName = stored.ServiceName });
            part.Mask = stored.Mask & mask;
            if ((mask & CONF_MAIN.ConstVal) != 0) part.Main = stored.Main;
            if ((mask & CONF_META.ConstVal) != 0) part.Meta = stored.Meta;
            if ((mask & CONF_OFFERS.ConstVal) != 0) part.Offers = stored.Offers;
            if ((mask & CONF_META_OFFERS.ConstVal) != 0) part.MetaOffers = stored.MetaOffers;
            return part;
        }

        public SConfigPacket[] GetSeveralConfigParts(NameComponent[][] servicesNames, int mask)
        {
            var parts = new List<SConfigPacket>();
            foreach (NameComponent[] name in servicesNames)
            {
                try { parts.Add(GetConfigPart(name, mask)); }
                catch (XNotFound) { }
            }
            return parts.ToArray();
        }

        /// <summary>The packets whose version differs from the caller's; a removed one comes back with mask 0.</summary>
        public SConfigPacket[] GetChangedConfig(SConfigPacketInfo[] packets, int mask)
        {
            var changed = new List<SConfigPacket>();
            foreach (SConfigPacketInfo info in packets)
            {
                try
                {
                    SConfigPacket part = GetConfigPart(info.ServiceName, mask);
                    if (part.Version.Id != info.Version.Id)
                        changed.Add(part);
                }
                catch (XNotFound)
                {
                    changed.Add(Idl.Fill(new SConfigPacket { ServiceName = info.ServiceName }));
                }
            }
            return changed.ToArray();
        }

        /// <summary>The lowest id from 1 up that no object of the type has.</summary>
        public string SuggestObjectId(string objectType)
        {
            lock (_packets)
            {
                var used = new HashSet<string>(_packets.Values
                    .Select(p => p.ServiceName.Last()).Where(c => c.id == objectType).Select(c => c.kind));
                int id = 1;
                while (used.Contains(id.ToString()))
                    id++;
                return id.ToString();
            }
        }

        public SCommitResult Commit(SChangeSet changeset, string comment)
        {
            changeset = Idl.Fill(changeset);
            var changes = new List<SItemStatus>();
            var infos = new List<SConfigPacketInfo>();
            SIdSet revision;
            lock (_packets)
            {
                foreach (SConfigPacket p in changeset.Created)
                {
                    if (_packets.ContainsKey(Idl.Key(Local(p.ServiceName))))
                        throw new XInconsistentChangeSet { Reason = Idl.Key(p.ServiceName) + " already exists" };
                }
                foreach (SConfigPacket p in changeset.Modified.Concat(changeset.Removed))
                {
                    SConfigPacket stored;
                    if (_packets.TryGetValue(Idl.Key(Local(p.ServiceName)), out stored)
                        && p.Version.Id != "" && p.Version.Id != stored.Version.Id)
                        throw new XCurrentStateChanged();
                }
                string version = (++_revision).ToString();
                string timestamp = Idl.Now();
                foreach (SConfigPacket p in changeset.Created.Concat(changeset.Modified))
                {
                    SConfigPacket stored = p;
                    stored.ServiceName = Local(p.ServiceName);
                    string key = Idl.Key(stored.ServiceName);
                    bool exists = _packets.ContainsKey(key);
                    if (exists)
                    {
                        stored = _packets[key];
                        if ((p.Mask & CONF_MAIN.ConstVal) != 0) stored.Main = p.Main;
                        if ((p.Mask & CONF_META.ConstVal) != 0) stored.Meta = p.Meta;
                        if ((p.Mask & CONF_OFFERS.ConstVal) != 0) stored.Offers = p.Offers;
                        if ((p.Mask & CONF_META_OFFERS.ConstVal) != 0) stored.MetaOffers = p.MetaOffers;
                        stored.Mask |= p.Mask;
                    }
                    if (_prefix.Length > 0)
                        stored = NodeObjects.PlayerOffers(VirtualDriver.Committed(stored, _prefix + key, !exists), _prefix + key);
                    stored.Version = new SPacketVersion(version);
                    _packets[key] = stored;
                    if (_prefix.Length > 0)
                        Memberships.Take(_node.Groups, _prefix + key, stored);
                    changes.Add(new SItemStatus(_prefix + key, exists ? EStatus.S_Changed : EStatus.S_Added, timestamp, version));
                    infos.Add(new SConfigPacketInfo(stored.Version, stored.ServiceName));
                }
                foreach (SConfigPacket p in changeset.Removed)
                {
                    string key = Idl.Key(Local(p.ServiceName));
                    if (_packets.Remove(key))
                    {
                        if (_prefix.Length > 0)
                            Memberships.Take(_node.Groups, _prefix + key, null);
                        changes.Add(new SItemStatus(_prefix + key, EStatus.S_Removed, timestamp, version));
                        infos.Add(new SConfigPacketInfo(new SPacketVersion(version), Local(p.ServiceName)));
                    }
                }
                revision = new SIdSet(version, _revision);
                Record(revision, comment, timestamp);
            }
            _node.Committed(this, changes.ToArray());
            return new SCommitResult(false, revision, infos.ToArray());
        }

        /// <summary>Commits at once; the id tells the outcome.</summary>
        public string CommitAsync(SChangeSet changeset, string comment)
        {
            ECommitAsyncState state;
            try
            {
                Commit(changeset, comment);
                state = ECommitAsyncState.ECAS_Success;
            }
            catch (XCurrentStateChanged) { state = ECommitAsyncState.ECAS_CurrentStateChanged; }
            catch (XInconsistentChangeSet) { state = ECommitAsyncState.ECAS_InconsistentChangeSet; }
            string id = Guid.NewGuid().ToString();
            lock (_commits)
                _commits[id] = state;
            return id;
        }

        public ECommitAsyncState CommitAsyncIsFinished(string commitId)
        {
            ECommitAsyncState state;
            lock (_commits)
                return _commits.TryGetValue(commitId, out state) ? state : ECommitAsyncState.ECAS_Unknown;
        }

        public SConfigPacket[] GetTypedConfig(string objectType) { throw Unserved(); }
        public SConfigPacket[] GetSeveralConfigs(NameComponent[][] servicesNames) { throw Unserved(); }
        public STagRevisionPair[] GetTags() { throw Unserved(); }
        public void Tag(string name, SIdSet revision, bool replace) { throw Unserved(); }
        public void RemoveTag(string name) { throw Unserved(); }
        public void Update(SIdSet revision) { throw Unserved(); }
    }

    public class ConfigManagerServant : Servant, ConfigManager
    {
        private readonly ConfigRepo _repo;

        public ConfigManagerServant(ConfigRepo repo) { _repo = repo; }

        public ConfigRepository ConfigRepository() { return _repo; }
        public BlobIterator Backup() { return new BlobServant(_repo.Save()); }
        public void Restore(BlobIterator it) { _repo.Load(BlobServant.Read(it), "Restored from backup"); }
    }

    /// <summary>
    /// The shared database: one repository (the role "" names it too), and a repository of its own for each role,
    /// whose objects are named "roles/&lt;role&gt;/...". A role created or deleted is an item status event.
    /// </summary>
    public class SharedDatabaseServant : Servant, SharedDatabaseManager, GuiManager
    {
        private readonly ConfigRepo _shared;
        private readonly SortedSet<string> _roles = new SortedSet<string>();
        private readonly Dictionary<string, ConfigRepo> _roleRepos = new Dictionary<string, ConfigRepo>();
        private readonly Node _node;
        private readonly GlobalServant _groups, _timezones;

        public SharedDatabaseServant(ConfigRepo shared, Node node)
        {
            _shared = shared;
            _node = node;
            _groups = new GlobalServant(node, false);
            node.Groups = _groups;
            _timezones = new GlobalServant(node, true);
        }

        public ConfigRepository GetSharedRepository() { return _shared; }
        public GuiManager GetGuiManager() { return this; }

        public void CreateRole(string name)
        {
            lock (_roles)
            {
                if (string.IsNullOrEmpty(name) || !_roles.Add(name))
                    throw new InvalidRoleName();
                _roleRepos[name] = new ConfigRepo(_node, ""); // its objects keep their whole names, which carry the role
            }
            RoleChanged(name, EStatus.S_Added);
        }

        private void RoleChanged(string name, EStatus status)
        {
            _node.InfraEvents.Post(Idl.Event(garvito.ru.Notification.EEventScope.SCOPE_DOMAIN, "roles/" + name,
                new SItemStatus("roles/" + name, status, Idl.Now(), "")));
        }

        public void DeleteRole(string name)
        {
            lock (_roles)
            {
                if (!_roles.Remove(name))
                    throw new InvalidRoleName();
                _roleRepos.Remove(name);
            }
            RoleChanged(name, EStatus.S_Removed);
        }

        public string[] EnumerateRoles()
        {
            lock (_roles)
                return _roles.ToArray();
        }

        public ConfigRepository GetConfigRepository(string roleName, int fake)
        {
            if (string.IsNullOrEmpty(roleName))
                return _shared;
            ConfigRepo repo;
            lock (_roles)
            {
                if (_roleRepos.TryGetValue(roleName, out repo))
                    return repo;
            }
            throw new InvalidRoleName();
        }

        public garvito.ru.InfraServer.GroupOperation GetOperation(string name) { throw Unserved(); }
        public void Replicate() { throw Unserved(); }
        public void Archive(string newDomainName) { throw Unserved(); }
        public BlobIterator Backup() { return new BlobServant(_shared.Save()); }
        public void Restore(BlobIterator it) { _shared.Load(BlobServant.Read(it), "Restored from backup"); }
        public garvito.ru.InfraServer.Global.GroupsManager GetGroupsManager() { return _groups; }
        public garvito.ru.InfraServer.Global.TimezonesManager GetTimezonesManager() { return _timezones; }
    }
}
