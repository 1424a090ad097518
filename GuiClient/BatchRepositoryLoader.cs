/*
 * Caches one host's configuration packets in memory and fills the cache from a ConfigRepository in
 * batches. The first lookup fetches every configuration name the repository knows and keeps them
 * as a not-yet-loaded list. Each cache miss then requests the wanted packet together with other
 * unloaded names in one call. Loaded packets are stored under their type-dot-id name and struck
 * from that list, so later misses pull the next batch. All cache state is read and written under
 * one lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using omg.org.CosNaming;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.InfraServer._New;

namespace GuiClient
{
	internal class BatchRepositoryLoader : IDisposable
	{
		/// <summary>
		/// Upper bound on names sent in one batch request, the requested name included.
		/// </summary>
		private const int MAX_COUNT_CONFIGS_FOR_ONE_LOAD = 1000;
		private readonly ConfigRepository _repository;
		private readonly string _host;
		private readonly object _lockThis;
	    private readonly Dictionary<string, SConfigPacket> _packets;
		/// <summary>
		/// Stays null until the first TryGetConfig and is never reset afterwards, so if the name
		/// listing fails it stays empty for good.
		/// </summary>
		private IList<string> _notLoadedServiceConfigs;

		public BatchRepositoryLoader(ConfigRepository repository, string host)
		{
			_lockThis = new object();
			_repository = repository;
			_host = host;
            _packets = new Dictionary<string, SConfigPacket>();
		}

        public bool TryGetConfig(NameComponent[] serviceName, out SConfigPacket packet)
        {
            packet = default(SConfigPacket);
            var name = ObjectName.Parse(serviceName).ToString();
            string serviceNameString = getPacketNameString(serviceName);
            lock (_lockThis)
            {
                if (_notLoadedServiceConfigs == null)
                {
                    // создается список имен всех существующих на машине конфигов
                    _notLoadedServiceConfigs = initNotLoadedServiceConfigs();
                }
                if (_packets.TryGetValue(serviceNameString, out packet))
                {
                    return true;
                }
                // On a miss the batch is loaded and the dictionary is checked again. The packet
                // can still be absent if the repository returned other parts but not this one.
                var names = getNamesForPartLoad(serviceNameString);
                if (loadConfigs(names))
                {
                    Log.Debug("Load configs successfull. Not loaded packets count <{0}>.", _notLoadedServiceConfigs.Count);
                    return _packets.TryGetValue(serviceNameString, out packet);
                }
            }
            Log.Warn("Can't load packet<{0}> for serviceName<{1}>", serviceNameString, serviceName);
            return false;
        }

        public void Dispose()
		{
		}

		/// <summary>
		/// The requested name goes first so Take never drops it, even when it is not in the
		/// unloaded list. For example, asking for "B.2" with ["A.1","B.2","C.3"] unloaded yields
		/// B.2, A.1, C.3.
		/// </summary>
		private IEnumerable<NameComponent[]> getNamesForPartLoad(string includePacketName)
		{
            var includeList = new [] { includePacketName };
		    var result =
		        includeList
		            .Concat(_notLoadedServiceConfigs.Except(includeList))
		            .Take(MAX_COUNT_CONFIGS_FOR_ONE_LOAD)
		            .Select(name => ObjectName.Parse(name).ToCosName())
		            .ToList();
		    return result;
		}

        /// <summary>
        /// On any repository error this logs it and returns an empty list, so later batches carry
        /// only the requested name.
        /// </summary>
        private IList<string> initNotLoadedServiceConfigs()
		{
			var list = new List<string>();
			try
			{
				var names = _repository.GetAllNames();
				list.AddRange(names.Select(getPacketNameString));
				Log.Debug("Received <{0}> names components", names.Count());
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Can't get all names from repository for node: {0}.", _host);
			}

			return list;
		}

		/// <summary>
		/// Returns true when at least one part was cached. A part whose key is already cached makes
		/// Add throw; the catch logs it, and the parts added before it stay cached and counted.
		/// </summary>
		private bool loadConfigs(IEnumerable<NameComponent[]> servicesNames)
		{
			var sw = Stopwatch.StartNew();
			var count = 0;
			try
			{
                var parts = _repository.GetSeveralConfigParts(servicesNames.ToArray(), 11);
				if (parts == null)
				{
					Log.Info("Packets is not received");
					return false;
				}
	            foreach (var part in parts)
	            {
                    var partKey = getPacketNameString(part.ServiceName);
                    _packets.Add(partKey, part);
                    _notLoadedServiceConfigs.Remove(partKey);
                    count ++;
	            }
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Error occured while get configuration by exeption");
			}
			finally
			{
				sw.Stop();
			}

			Log.Info("Cached {0} configuration packets in {1} milliseconds for host {2}.", count, sw.ElapsedMilliseconds, _host);

			return count > 0;
		}

	    /// <summary>
	    /// The dictionary, the unloaded list and lookups all key by this form, so they must all go
	    /// through here to match.
	    /// </summary>
	    private string getPacketNameString(NameComponent[] serviceName)
	    {
            return ObjectName.Parse(serviceName).ObjectTypeDotId;
	    }
	}
}
