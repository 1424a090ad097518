// Stand-in for a role's configuration repository that the shared database's GUI manager hands out
// (GuiManager.GetConfigRepository(role)): the role's user objects ("roles/<role>/<type>.<id>", such as layouts
// and their UI objects), kept in the shared repository, which every read and commit goes to; a role's list of
// names holds its own objects only. The empty role is the whole shared repository.
using garvito.ru.InfraServer._New;
using omg.org.CosNaming;
using System.Linq;
using ConfigRepository = garvito.ru.InfraServer._New.ConfigRepository;

namespace NgpServerStub
{
    public class RoleRepo : Servant, ConfigRepository
    {
        private readonly ConfigRepo _shared;
        private readonly string _prefix;

        public RoleRepo(ConfigRepo shared, string role)
        {
            _shared = shared;
            _prefix = "roles/" + role + "/";
        }

        public NameComponent[][] GetAllNames()
        {
            return _shared.GetAllNames().Where(n => Idl.Key(n).StartsWith(_prefix)).ToArray();
        }

        public SIdSet Head { get { return _shared.Head; } }
        public SIdSet Tail { get { return _shared.Tail; } }
        public SIdSet Current { get { return _shared.Current; } }
        public SConfigPacket GetConfig(NameComponent[] serviceName) { return _shared.GetConfig(serviceName); }
        public SConfigPacket GetConfigPart(NameComponent[] serviceName, int mask) { return _shared.GetConfigPart(serviceName, mask); }
        public SConfigPacket[] GetSeveralConfigParts(NameComponent[][] servicesNames, int mask) { return _shared.GetSeveralConfigParts(servicesNames, mask); }
        public SConfigPacket[] GetChangedConfig(SConfigPacketInfo[] packets, int mask) { return _shared.GetChangedConfig(packets, mask); }
        public string SuggestObjectId(string objectType) { return _shared.SuggestObjectId(objectType); }
        public SCommitResult Commit(SChangeSet changeset, string comment) { return _shared.Commit(changeset, comment); }
        public string CommitAsync(SChangeSet changeset, string comment) { return _shared.CommitAsync(changeset, comment); }
        public ECommitAsyncState CommitAsyncIsFinished(string commitId) { return _shared.CommitAsyncIsFinished(commitId); }
        public SRevisionInfo[] GetRevisionInfo(SIdSet from, SIdSet _to) { return _shared.GetRevisionInfo(from, _to); }
        public SConfigPacket[] GetAllConfig() { return _shared.GetAllConfig(); }
        public SConfigPacket[] GetTypedConfig(string objectType) { return _shared.GetTypedConfig(objectType); }
        public SConfigPacket[] GetSeveralConfigs(NameComponent[][] servicesNames) { return _shared.GetSeveralConfigs(servicesNames); }
        public STagRevisionPair[] GetTags() { return _shared.GetTags(); }
        public void Tag(string name, SIdSet revision, bool replace) { _shared.Tag(name, revision, replace); }
        public void RemoveTag(string name) { _shared.RemoveTag(name); }
        public void Update(SIdSet revision) { _shared.Update(revision); }
        public void Revert(SIdSet revision, string comment) { _shared.Revert(revision, comment); }
        public bool IsEmpty() { return _shared.IsEmpty(); }
    }
}
