/*
 * Keeps replication import jobs keyed by an integer token and mirrors their states into persistent
 * storage under one key, so the jobs can be rebuilt later. LoadCollectionState disposes the
 * current jobs and restores each stored state by finding its archive and binding in the domain.
 * AddJob and RemoveJob change the map and the stored list together. The class is exported through
 * MEF and gets its storage through the importing constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl;
using lorvivio.Interfaces;
using garvito.ngp.Common.Logging;

namespace lorvivio.Utility
{
	[Export]
	public class ReplicationJobCollection : IDisposable
	{
		private const string STORED_JOBS = "ImportJobs";
		private readonly IPersistentStorage _persistentStorage;
		/// <summary>
		/// Not restored from storage; generateNextToken skips tokens already loaded.
		/// </summary>
		private int _nextId = 0;

		private readonly Dictionary<int, ReplicationJob> _providerMap = new Dictionary<int, ReplicationJob>();

		[ImportingConstructor]
		public ReplicationJobCollection(IPersistentStorage persistentStorage)
		{
			this._persistentStorage = persistentStorage;
		}

		public void LoadCollectionState(IRoot root)
		{
			foreach(var kv in this._providerMap)
			{
				kv.Value.Dispose();
			}
			this._providerMap.Clear();

			// A missing stored list leaves the map empty.
			var jobs = this._persistentStorage.Deserialize<List<ReplicationJobState>>(STORED_JOBS);
			if (jobs != null)
			{
				jobs.ForEach(job => this.loadSavedJob(job, root));
			}
			// Rewrites storage with only the jobs that loaded, so states that failed to restore
			// are dropped.
			this.serializeJobs();
		}

		private void loadSavedJob(ReplicationJobState jobState, IRoot root)
		{
			var namesMatched = false;
			// The archive is matched by ordinal name; its binding must exist and support offline
			// analytics. The first match loads the job and stops the search.
			foreach (var archive in root.Domain.Archives)
			{
				if (archive.Name.Equals(jobState.ArchiveName, StringComparison.Ordinal))
				{
					namesMatched = true;
					var offlineProvider = archive.GetBinding<garvito.ngp.BusinessLayer.Archive.IReplicationArchiveBinding>(jobState.BindingName) as IOfflineAnaliticsSupported;
					if (offlineProvider != null)
					{
						try
						{
							// A duplicate token makes Add throw; that job is logged and skipped.
							this._providerMap.Add(jobState.Token, new ReplicationJob(jobState, offlineProvider));
							return;
						}
						catch (Exception ex)
						{
							Log.Error(ex, "Could not load import job");
							return;
						}
					}
				}
			}
			// The log says "Binding" when an archive name matched but gave no usable binding, and
			// "Archive" otherwise.
			Log.Error("Could not load import job: token={0}, binding={1}, archive={2}. {3} doesn't extist", jobState.Token, jobState.BindingName, jobState.ArchiveName, namesMatched ? "Binding" : "Archive");
		}

		public int? AddJob(IOfflineAnaliticsSupported provider, DateTime beginTime, DateTime endTime)
		{
			// Only one job per binding name: a second request returns null and creates no token.
			if (this._providerMap.Any(kv => kv.Value.BindingName == ((garvito.ngp.BusinessLayer.Archive.IArchiveBinding)provider).Name))
			{
				return null;
			}

			var token = this.generateNextToken();
			this._providerMap.Add(token, new ReplicationJob(provider, token, beginTime, endTime));
			this.serializeJobs();
			return token;
		}

		public bool RemoveJob(int token)
		{
			ReplicationJob job;
			if (this._providerMap.TryGetValue(token, out job))
			{
				// When the last job goes, the storage key is removed instead of storing an empty
				// list.
				this._providerMap.Remove(token);
				job.Dispose();
				if(this._providerMap.Any())
				{
					this.serializeJobs();
				}
				else
				{
					this._persistentStorage.Remove(STORED_JOBS);
				}
				return true;
			}
			return false;
		}


		public bool TryGetProgress(int token, bool updateCache, out ImportProgressInfo progress)
		{
			ReplicationJob job;
			if (this._providerMap.TryGetValue(token, out job))
			{
				// updateCache is passed through to the job.
				progress = job.GetProgress(updateCache);
				return true;
			}
			progress = null;
			return false;
		}

		private int generateNextToken()
		{
			// For example, with tokens 0 and 1 loaded and _nextId at 0, it tries 0, then 1,
			// returns 2 and leaves _nextId at 3.
			int token = 0;
			do
			{
				token = this._nextId++;
			} while (this._providerMap.ContainsKey(token));
			return token;
		}

		private void serializeJobs()
		{
			this._persistentStorage.Serialize(STORED_JOBS, this._providerMap.Select(job => job.Value.GetState()).ToList());
		}

		/// <summary>
		/// Jobs are disposed but storage is left alone, so a later LoadCollectionState can restore
		/// them.
		/// </summary>
		public void Dispose()
		{
			foreach (var kv in this._providerMap)
			{
				kv.Value.Dispose();
			}
			this._providerMap.Clear();
		}
	}
}
