/*
 * Exposes a configured VMDA database as a service component. It keeps a lock-guarded cache of
 * resolved VMDA sources that follows the unit's list of source names, and it forwards schema,
 * query, heat-map and cleanup requests either to the database object or to the host's heat-map
 * builder. Once the unit is acquired, its Loaded event runs onLoaded, which compares the name list
 * with the cache, resolves new names through the hosts' cameras and raises the added and removed
 * events on the thread pool. A configuration change sets a reload flag, and the Sources getter
 * checks that flag before it copies the cache. VmdaDbFactory creates and saves new database units,
 * and VmdaDbServiceProvider supplies that factory and handles deletion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.heatMap;
using garvito.ru.vmda;
using System.Threading;

namespace garvito.ngp.BusinessLayer.Impl
{
	internal sealed class VmdaDatabase : ServiceComponent<VmdaDatabaseUnit>, IVmdaDatabase
	{
		public VmdaDatabase(Host host, string accessPoint) : base(host, accessPoint, new garvito.ngp.Common.Lazy<VmdaDatabaseUnit>(() => new VmdaDatabaseUnit(accessPoint, host.TradingHelper, host.AdminHelper, false)))
		{
			// The converter is built from this component's Name and is used below to unqualify
			// source names before each database or builder call.
			_cvt = new RelativeNamesConverter(Name);

			// The handler is subscribed and also called at once if the unit is already acquired,
			// so the Loaded and Sources handlers attach in either order of events.
			Unit.Acquired += unitAcquired;
			if (Unit.IsAcquired)
				unitAcquired();

			// The factory resolves the object named Name and casts it with as, so an object of
			// another type yields null.
			_db = new Robust<Database>(() => HostImpl.AdminHelper.ResolveObject(Name) as Database);
		}

		private void unitAcquired()
		{
			Unit.Value.Loaded += onLoaded;
			Unit.Value.Sources.CollectionChanged += HostImpl.HeatMapBuilderImpl.vmdaSourcesCollectionChanged;
		}

		private void unitAcquired(object sender, EventArgs e)
		{
			unitAcquired();
		}

		public void DeleteService()
		{
			try
			{
				HostImpl.AdminHelper.DeleteObject(ObjectName.Parse(Name).ToCosName());
			}
			catch (Exception exception)
			{
				Log.Error(exception);
				// The new exception carries the caught exception's message and its InnerException,
				// not the caught exception itself.
				throw new StorageOperationException(exception.Message, exception.InnerException);
			}
		}

		public void AddSource(string s)
		{
			// A duplicate name is not added to the unit again, but the heat-map builder's
			// AddSource runs on every call.
			if (!Unit.Value.Sources.Contains(s))
			{
				Unit.Value.Sources.Add(s);
			}
			HostImpl.HeatMapBuilderImpl.AddSource(s);
		}

		private void onLoaded(object sender, EventArgs e)
		{
			List<string> sourcesRemoved;
			List<string> sourcesAdded;
			lock (_sourcesLock)
			{
				sourcesRemoved = new List<string>();

				var sources = new List<string>(Unit.Value.Sources);
				// Cached sources whose LiveAddress no longer appears in the names are dropped.
				// Example: cache {A,B}, names {B,C} gives removed {A} and added {C}.
				_sources.FindAll(
					o => !sources.Exists(
						s => s == o.LiveAddress))
						.ForEach(o =>
						{
							sourcesRemoved.Add(o.LiveAddress);
							_sources.Remove(o);
						});

				// Names that fail lookup never enter the cache, so they are picked up again as
				// added on the next load.
				sourcesAdded = sources.FindAll(
					o => !_sources.Exists(
						s => s.LiveAddress == o) && 
						!sourcesRemoved.Contains(o));

				_sources.AddRange(lookupVmdaSources(sourcesAdded));
			}

			// The handlers are copied to locals and invoked on the thread pool after _sourcesLock
			// is released, so subscribers run asynchronously.
			var handlersRemoved = OnSourcesRemoved;
			if ((handlersRemoved != null) && (sourcesRemoved.Count > 0))
				ThreadPool.QueueUserWorkItem(a => handlersRemoved(sourcesRemoved));

			var handlersAdded = OnSourcesAdded;
			if ((handlersAdded != null) && (sourcesAdded.Count > 0))
				ThreadPool.QueueUserWorkItem(a => handlersAdded(sourcesAdded));

			lock (_lockNeedReloadUnit)
			{
				// Clearing the flag stops the Sources getter from reloading until
				// OnConfigurationChanged sets it again.
				_needReloadUnit = false;
			}
		}

		private IEnumerable<IVmdaSource> lookupVmdaSources(List<string> sources)
        {
            var sourcesRtn = new List<IVmdaSource>();
			// Names are grouped by the host that owns them, and names with no host are skipped.
			var sourcesGroupedByHost = new Dictionary<IHost, List<string>>();
			foreach (var sourceName in sources)
			{
				var sourceHost = HostImpl.GetObjectHost(sourceName);
				if (sourceHost == null)
					continue;

				if (!sourcesGroupedByHost.ContainsKey(sourceHost))
					sourcesGroupedByHost.Add(sourceHost, new List<string>());

				sourcesGroupedByHost[sourceHost].Add(sourceName);
			}

			foreach (var pair in sourcesGroupedByHost)
			{
				// Each camera tries every pending name against four source collections in turn. A
				// name that is found leaves the pending list, so later cameras do not look it up
				// again, and the loop stops once the list is empty.
				foreach (var camera in pair.Key.Cameras)
				{
					if (pair.Value.Count == 0)
						break;

					// The list is copied because matched names are removed from pair.Value during
					// the loop.
					foreach (var name in new List<string>(pair.Value))
					{
						var vmdaSource = camera.VmdaSources.Lookup(name);
						if (vmdaSource == null)
						{
							vmdaSource = camera.VolumeSources.Lookup(name);
						}
						if (vmdaSource == null)
						{
							vmdaSource = camera.MaskSources.Lookup(name);
						}
						if (vmdaSource == null)
						{
							vmdaSource = camera.HumanBoneSources.Lookup(name);
						}
						if (vmdaSource != null)
						{
							sourcesRtn.Add(vmdaSource);
							pair.Value.Remove(name);
						}
					}
				}
			}

            return sourcesRtn;
        }

		public event SourcesChangedDelegate OnSourcesAdded;
		public event SourcesChangedDelegate OnSourcesRemoved;

		public IEnumerable<IVmdaSource> Sources
		{
			get
			{
				//
				// IMPORTANT:
				//	gui creates child item normaly from objects
				//	in case 0 objects(when running for the first time) gui not automatically 
				//	register for handling updates for properties
				//	so when it add  new item to store it can't fire an event update for added items (because item is created by out of gui now)
				//
				var needReloadUnit = false;
				// The flag is read under its lock, but Load runs outside it. Because this is an
				// iterator, the reload and the copy happen only when enumeration begins.
				lock (_lockNeedReloadUnit)
				{
					if (_needReloadUnit)
					{
						needReloadUnit = true;
					}
				}
				if (needReloadUnit)
				{
					Unit.Value.Load();
				}
				List<IVmdaSource> cp;
				lock (_sourcesLock)
				{
					// Iterating over a snapshot means callers enumerate without holding
					// _sourcesLock.
					cp = new List<IVmdaSource>(_sources);
				}
				foreach (var mediaSource in cp)
				{
					yield return mediaSource;
				}
			}
		}


		public IEnumerable<VmdaSchema> Schemas
		{
			get
			{
				string[] schemaIds = null, schemaNames = null;
				// If the call fails, the error is logged and the arrays stay null, so the sequence
				// is empty. Arrays of different lengths also give an empty sequence.
				_db.ExecuteMethod(
					db => db.EnumerateSchemes(System.Globalization.CultureInfo.CurrentUICulture.Name, out schemaIds, out schemaNames),
					Log.Error);
				if (schemaIds != null && schemaNames != null && schemaIds.Length == schemaNames.Length)
				{
					for (int i = 0; i < schemaIds.Length; ++i)
					{
						yield return new VmdaSchema { id = schemaIds[i], name = schemaNames[i] };
					}
				}
				yield break;
			}
		}

		public IQueryResultsIterator Query(IVmdaSource source, string schemaId, TimeRange timeRange, string condition, string language)
		{
			HeatMapQueryResultsIterator iter = null;
			// The builder gets the unqualified source name, and null begin or end strings are
			// replaced with empty strings.
			string sourceName = _cvt.Unqualify(source.Name),
				timeBegin = timeRange.Begin.ToPosixString(),
				timeEnd = timeRange.End.ToPosixString();

			HostImpl.HeatMapBuilderImpl.Builder.ExecuteMethod(builder =>
			{
				iter = builder.ExecuteQuery(sourceName, timeBegin ?? string.Empty, timeEnd ?? string.Empty, condition);
			},
			e =>
			{
				Log.Error(e, "Can't execute query {0} on heatmap builder {1} for interval begin: {2}, end: {3}, schemaId:{4}, language:{5}", condition, Name, timeBegin, timeEnd, schemaId, language);
			});

			// If the builder call fails, iter is still null and is wrapped as it is.
			return new TimeRangeEnumerator(iter, timeRange);
		}

		public bool BuildHeatMap(IVmdaSource source, string schemaId, TimeRange timeRange, string condition, string language, out int[] heatMap)
		{
			bool result = false;
			string sourceName = _cvt.Unqualify(source.Name),
				timeBegin = timeRange.Begin.ToPosixString(),
				timeEnd = timeRange.End.ToPosixString();
			MaskCell[] mask = null;
			MaskSize_t maskSize = new MaskSize_t();

			HostImpl.HeatMapBuilderImpl.Builder.ExecuteMethod(builder =>
			{
				result = builder.BuildFilteredHeatmap(sourceName, timeBegin ?? string.Empty, timeEnd ?? string.Empty, maskSize, condition, out mask);
			},
			e =>
			{
				Log.Error(e, "Can't BuildFilteredHeatmap with query {0} on heatmap builder {1} for interval begin: {2}, end: {3}, schemaId:{4}, language:{5}", condition, Name, timeBegin, timeEnd, schemaId, language);
			}
			);

			if (!result)
			{
				Log.Error("Can't build heatmap for '{0}' on '{1}' vmda database.", sourceName, Name);
			}

			// The heat map is the count of each mask cell in order, or an empty array when no mask
			// was returned.
			heatMap = mask != null ? mask.Select(p => p.count).ToArray() : new int[0];
			return result;
		}

		public bool Cleanup(IVmdaSource source, string schemaId)
		{
			return Cleanup(source.Name, schemaId);
		}

		public bool Cleanup(string source, string schemaId)
		{
			bool result = false;

			_db.ExecuteMethod(
				db =>
				{
					result = db.Cleanup(_cvt.Unqualify(source), schemaId);
				},
				e =>
				{
					Log.Error(e, "Can't clear source data for '{0}' on '{1}' vmda database", source, Name);
				}
			);

			// The result is false both when the call throws and when the database returns false,
			// so a failure may be logged twice.
			if (!result)
			{
				Log.Error("Can't clear source data for '{0}' on '{1}' vmda database. Data is still in use", source, Name);
			}

			return result;
		}

		protected override void OnDisposing()
		{
			// Handlers are detached in the opposite order from the constructor, and Unit.Value is
			// touched only if the unit was acquired.
			Unit.Acquired -= unitAcquired;
			if (Unit.IsAcquired)
			{
				Unit.Value.Loaded -= onLoaded;
				Unit.Value.Sources.CollectionChanged -= HostImpl.HeatMapBuilderImpl.vmdaSourcesCollectionChanged;
			}
			base.OnDisposing();
		}

		protected override void OnConfigurationChanged()
		{
			lock (_lockNeedReloadUnit)
			{
				_needReloadUnit = true;
			}
		}

		protected override void OnConfigurationRemoved()
		{
			// The component removes itself from the host's list of VMDA databases.
			HostImpl.VmdaDatabases.Remove(this);
		}

		protected override List<IUnit> CollectComponentUnits(List<IUnit> listToChain)
		{
			// The heat-map builder's unit is chained as one of this component's units.
			listToChain.Add(HostImpl.HeatMapBuilderImpl.Unit.Value);
			return listToChain;
		}

		public override IEnumerable<IRestriction> LicensedFeatures
		{
			get
			{
				var licenseFeatures = new List<IRestriction>(base.LicensedFeatures);
				// Both features are added with a zero value when the base list does not already
				// include them.
				if (!licenseFeatures.Exists(f => f.Feature == LicensedFeatureType.VmdaDatabase))
					licenseFeatures.Add(new Restriction(LicensedFeatureType.VmdaDatabase, 0, null));

				if (!licenseFeatures.Exists(f => f.Feature == LicensedFeatureType.HeatmapServer))
					licenseFeatures.Add(new Restriction(LicensedFeatureType.HeatmapServer, 0, null));

				return licenseFeatures;
			}
		}

		private Robust<Database> _db;
		private List<IVmdaSource> _sources = new List<IVmdaSource>();
		private readonly object _sourcesLock = new object();
		private RelativeNamesConverter _cvt;
		/// <summary>
		/// The flag starts as true, so the first enumeration of Sources loads the unit.
		/// </summary>
		private bool _needReloadUnit = true;
		private object _lockNeedReloadUnit = new object();
	}

	/// <summary>
	/// CreateParameters must be read before either Create overload, because reading it builds the
	/// _unit they save. Each read makes a new unit with a fresh uid.
	/// </summary>
	internal class VmdaDbFactory:IConfigurableFactoryMethod 
	{
		public VmdaDbFactory(Host host)
		{
			_host = host;
		}

		private Host _host;
		public string Name { get; set; }
		public string Id { get; set; }
		public string ServerId { get; set; }  

		private VmdaDatabaseUnit _unit;
		public ISettings CreateParameters
		{
			get
			{
				_unit = new VmdaDatabaseUnit(string.Format("{0}/Database",_host.CreateUid("VMDA_DB")), 
					_host.TradingHelper, 
                    _host.AdminHelper, true);
				return new Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.Settings(_unit);
			}
		}

		public void Create()
		{
			_unit.Save();
		}

		public void Create(ComponentCreationParameters callback)
		{
			// The callback runs only when the display name is empty, so the caller can fill in the
			// parameters before the unit is saved.
			if(String.IsNullOrEmpty(_unit.DisplayName))
				callback(new ComponentCreationParametersImpl(_unit,typeof(IVmdaDatabase)));

			Create();
		}

		public UnitCreationFlags CreationFlags { get { return UnitCreationFlags.CantAddDouble; } }
	}

	internal class VmdaDbServiceProvider:TypedServiceProvider<IVmdaDatabase>
	{
		public VmdaDbServiceProvider(Host host):base(host)
		{}
		public override IConfigurableFactoryMethod CreateFactoryMethod()
		{
			return new VmdaDbFactory(HostImpl);
		}

		/// <summary>
		/// The cast requires t to be a VmdaDatabase instance.
		/// </summary>
		public override void Delete(IVmdaDatabase t)
		{
			((VmdaDatabase)t).DeleteService();
		}

	}
}
