/*
 * Abstract ConfigRepository that forwards revision, tag, naming and read calls unchanged to an
 * inner repository. GetConfig, Commit and CommitAsync are left to subclasses, which use the stored
 * transaction and batch loader to decide how reads and writes are handled.
 */
using System;
using System.Linq;
using omg.org.CosNaming;
using garvito.ru.InfraServer._New;
using _New = garvito.ru.InfraServer._New;

namespace GuiClient
{
    public abstract class WrappedConfigRepository : ConfigRepository
    {
        protected readonly _New.ConfigRepository _repository;
        protected readonly ConfiguratorInterface.IConfiguartionTransaction _transaction;
        protected readonly ConfiguratorInterface.IBatchLoader _bacthLoader;

        /// <summary>
        /// The fields are assigned before the check, but a null transaction throws
        /// NullReferenceException, so no instance ever exists without a transaction.
        /// </summary>
        public WrappedConfigRepository(_New.ConfigRepository repository, ConfiguratorInterface.IConfiguartionTransaction transaction, ConfiguratorInterface.IBatchLoader batchLoader)
        {
            _repository = repository;
            _transaction = transaction;
            _bacthLoader = batchLoader;
            if (transaction == null)
            {
                throw new NullReferenceException("Transaction should not be empty");
            }
        }

        public SRevisionInfo[] GetRevisionInfo(SIdSet from, SIdSet to)
        {
            return _repository.GetRevisionInfo(from, to);
        }

        public NameComponent[][] GetAllNames()
        {
            return _repository.GetAllNames();
        }

        public SConfigPacket[] GetAllConfig()
        {
            return _repository.GetAllConfig();
        }

        public SConfigPacket[] GetTypedConfig(string objectType)
        {
            return _repository.GetTypedConfig(objectType);
        }

        public string SuggestObjectId(string objectType)
        {
            return _repository.SuggestObjectId(objectType);
        }

        public STagRevisionPair[] GetTags()
        {
            return _repository.GetTags();
        }

        public void Tag(string name, SIdSet revision, bool replace)
        {
            _repository.Tag(name, revision, replace);
        }

        public void RemoveTag(string name)
        {
            _repository.RemoveTag(name);
        }

        public void Update(SIdSet revision)
        {
            _repository.Update(revision);
        }

        public void Revert(SIdSet revision, string name)
        {
            _repository.Revert(revision, name);
        }

        public SIdSet Head
        {
            get { return _repository.Head; }
        }

        public SIdSet Tail
        {
            get { return _repository.Tail; }
        }

        public SIdSet Current
        {
            get { return _repository.Current; }
        }

        /// <summary>
        /// Virtual, so a subclass can serve partial reads from its own state while other reads pass
        /// straight through.
        /// </summary>
        public virtual SConfigPacket GetConfigPart(NameComponent[] serviceName, int mask)
        {
            return _repository.GetConfigPart(serviceName, mask);
        }

        public abstract SConfigPacket GetConfig(NameComponent[] serviceName);

        public SConfigPacket[] GetSeveralConfigParts(NameComponent[][] servicesNames, int mask)
        {
            return _repository.GetSeveralConfigParts(servicesNames, mask);
        }

        public SConfigPacket[] GetSeveralConfigs(NameComponent[][] servicesNames)
        {
            return _repository.GetSeveralConfigs(servicesNames);
        }

        /// <summary>
        /// Returns only the packets whose version differs from the supplied ones;
        /// HostOffersManager.Sync relies on this to refresh its cache incrementally.
        /// </summary>
        public SConfigPacket[] GetChangedConfig(SConfigPacketInfo[] packetinfo, int mask)
        {
            return _repository.GetChangedConfig(packetinfo, mask);
        }

        public bool IsEmpty()
        {
            return _repository.IsEmpty();
        }

        public abstract SCommitResult Commit(SChangeSet changeset, string comment);
        public abstract string CommitAsync(SChangeSet changeset, string comment);

        /// <summary>
        /// Reports finished for any id without querying the inner repository, which fits subclasses
        /// whose CommitAsync commits before returning.
        /// </summary>
        public ECommitAsyncState CommitAsyncIsFinished(string commitId)
        {
            return ECommitAsyncState.CommitFinished;
        }
    }
}
