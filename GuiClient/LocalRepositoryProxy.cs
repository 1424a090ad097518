/*
 * Wraps a ConfigRepository for one node so that reads check a pending local transaction first,
 * then the node's shared batch cache, and only then the repository itself. Commits normalise
 * template fields and go into the transaction when it accepts them, otherwise to the repository.
 */
using System.Linq;
using ConfiguratorInterface;
using omg.org.CosNaming;
using garvito.ru.InfraServer._New;

namespace GuiClient
{
	internal class LocalRepositoryProxy : WrappedConfigRepository
	{
		private readonly string _nodeName;

		public LocalRepositoryProxy(ConfigRepository repository, string nodeName, IConfiguartionTransaction transaction, IBatchLoader batchLoader ) 
			: base(repository, transaction, batchLoader)
		{
			_nodeName = nodeName;
		}

		/// <summary>
		/// Asks the batch loader holder for the instance stored under a per-node key, passing a
		/// factory that builds one over this repository. With no holder there is no batch cache.
		/// </summary>
		private BatchRepositoryLoader getBatchLoader()
		{
			if (_bacthLoader != null)
				return _bacthLoader.Get(_nodeName + ".BatchRepositoryLoader", () => new BatchRepositoryLoader(_repository, _nodeName));
			return null;
		}

		/// <summary>
		/// A batch hit returns the cached packet whatever mask was asked for; only a miss reaches
		/// the base call with the mask.
		/// </summary>
		public override SConfigPacket GetConfigPart(NameComponent[] serviceName, int mask)
		{
			SConfigPacket loadedPacket;
			var bpl = getBatchLoader();
            if (bpl != null && bpl.TryGetConfig(serviceName, out loadedPacket))
            {
                return loadedPacket;
            }
			return base.GetConfigPart(serviceName, mask);
		}

		/// <summary>
		/// Uncommitted changes held by the transaction take priority, so the GUI sees its own
		/// pending edits before repository data.
		/// </summary>
		public override SConfigPacket GetConfig(NameComponent[] serviceName)
		{
			SConfigPacket loadedPacket;
			if (_transaction != null && _transaction.TryGetLocalChangeSet(_nodeName, serviceName, out loadedPacket))
			{
				return loadedPacket;
			}
			var bpl = getBatchLoader();
            if(bpl != null && bpl.TryGetConfig(serviceName, out loadedPacket))
            {
                return loadedPacket;
            }

			loadedPacket = _repository.GetConfig(serviceName);
			return loadedPacket;
		}

	    private static void fixTemplate(ref SConfigPacket packet)
	    {
	        if (packet.Meta.Template.Applied.Guid == null)
	            packet.Meta.Template.Applied.Guid = string.Empty;

	        if (packet.Meta.Template.Applied.Templates == null)
	            packet.Meta.Template.Applied.Templates = new SVersionedTemplate[] {};

	        if (packet.Meta.Template.Assigned.Guid == null)
	            packet.Meta.Template.Assigned.Guid = string.Empty;

	        if (packet.Meta.Template.Assigned.Templates == null)
	            packet.Meta.Template.Assigned.Templates = new string[] {};
	    }

	    /// <summary>
	    /// Created, Modified and Removed must all be non-null, or Count() throws.
	    /// </summary>
	    private static void fixTemplates(ref SChangeSet cs)
	    {
	        for (int i = 0; i != cs.Created.Count(); i++)
	            fixTemplate(ref cs.Created[i]);
	        for (int i = 0; i != cs.Modified.Count(); i++)
	            fixTemplate(ref cs.Modified[i]);
	        for (int i = 0; i != cs.Removed.Count(); i++)
	            fixTemplate(ref cs.Removed[i]);
	    }

	    /// <summary>
	    /// When the transaction takes the changeset, nothing reaches the repository and an empty
	    /// result is returned.
	    /// </summary>
	    public override SCommitResult Commit(SChangeSet changeset, string comment)
	    {
            // Исправляем после GUI-шных затычек
            fixTemplates(ref changeset);
			if (_transaction != null && _transaction.TryAddLocalChangeSet(_nodeName, changeset))
			{
				return new SCommitResult();
			}
			return _repository.Commit(changeset, comment);
		}

		/// <summary>
		/// The commit runs synchronously, and an empty string is returned in place of any handle.
		/// </summary>
		public override string CommitAsync(SChangeSet changeset, string comment)
		{
			Commit(changeset, comment);
			return string.Empty;
		}
	}
}
