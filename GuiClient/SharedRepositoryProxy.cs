/*
 * Routes config reads and commits for one role through the transaction's shared change sets. When
 * the transaction does not hold or accept a change set, it falls through to the wrapped
 * repository.
 */
using omg.org.CosNaming;
using garvito.ru.InfraServer._New;

namespace GuiClient
{
    class SharedRepositoryProxy : WrappedConfigRepository
    {
        private readonly string _roleName;

        public SharedRepositoryProxy(ConfigRepository repository, string role, ConfiguratorInterface.IConfiguartionTransaction transaction, ConfiguratorInterface.IBatchLoader batchLoader)
            :base(repository, transaction, batchLoader)
        {
            _roleName = role;
        }

        public override SConfigPacket GetConfig(NameComponent[] serviceName)
        {
            SConfigPacket sharedPacket;
            // A packet held in the transaction for this role and service takes precedence over the
            // stored config.
            return _transaction == null || !_transaction.TryGetSharedChangeSet(_roleName, serviceName, out sharedPacket) ? _repository.GetConfig(serviceName) : sharedPacket;
        }

        public override SCommitResult Commit(SChangeSet changeset, string comment)
        {
            if (_transaction == null || !_transaction.TryAddSharedChangeSet(_roleName, changeset))
            {
                return _repository.Commit(changeset, comment);
            }
            // When the transaction has taken the change set, nothing is sent to the repository and
            // a default result is returned.
            return default(SCommitResult);
        }

        /// <summary>
        /// Commits synchronously and returns an empty id; the base CommitAsyncIsFinished reports
        /// finished for any id.
        /// </summary>
        public override string CommitAsync(SChangeSet changeset, string comment)
        {
            Commit(changeset, comment);
            return string.Empty;
        }
    }
}
