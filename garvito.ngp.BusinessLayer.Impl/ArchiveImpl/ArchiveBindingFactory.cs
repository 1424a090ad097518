/*
 * Builds archive bindings for one archive, either on request from a name, write mode and channel
 * list, or from a trading offer. For offers, the offer type picks the kind: a StorageSource offer
 * yields a storage binding, or a permanent replication binding when it carries a replication
 * source. Any other type yields a replication binding whose source storage is found through other
 * StorageSource offers or derived from the reserve source name. Names that fail the camera-name
 * check are only logged and still used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using omg.org.CosTrading;

using ConfiguratorInterface;

using garvito.ngp.Common;
using garvito.ngp.Component;
using garvito.ngp.Common.Logging;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Bindings;


namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
	internal class ArchiveBindingFactory : IArchiveBindingFactoryImpl
	{
		private readonly IArchiveImpl _archive;

		public ArchiveBindingFactory(IArchiveImpl archive)
		{
			_archive = GuardBl.ArgumentNotNull(archive, "archive");
		}

		public IStorageArchiveBinding CreateStorageArchiveBinding(string bindingName, IEnumerable<string> accessPoints,
			ArchiveWriteMode writeMode)
		{
			checkBindingName(bindingName);

			var storageBinding = new StorageArchiveBinding(bindingName, _archive) { WriteMode = writeMode };
			// A null channel list gives a binding with no channels.
			if (accessPoints != null)
			{
				foreach (var camera in accessPoints)
				{
					storageBinding.AddChannel(camera);
				}
			}
			return storageBinding;
		}

		public IReplicationArchiveBinding CreateReplicationArchiveBinding(string bindingName, 
			string sourceStorage, IEnumerable<string> accessPoints, ArchiveWriteMode writeMode)
		{
			checkBindingName(bindingName);

			var archiveBinding = new ReplicationArchiveBinding(bindingName, _archive, sourceStorage) { WriteMode = writeMode };
			if (accessPoints != null)
			{
				foreach (var camera in accessPoints)
				{
					archiveBinding.AddChannel(camera);
				}
			}
			return archiveBinding;
		}
		
		private bool GetSourceArchiveName(Host host, string reserveSource, ref string result)
		{
			// Looks for a StorageSource offer serving the reserve access point that is not itself
			// a replica; result is written only on success, so the caller's default survives
			// otherwise.
			var offers = host.TradingHelper.GetApplicationOffersByPredicate(ThOfferType.Make("StorageSource"), (o) =>
				(Trading.GetPropertyValueAs<string>(o, OffersPropertyNames.PropertyName.ACCESS_POINT) == reserveSource &&
					!Trading.ContainsProperty(o, OffersPropertyNames.PropertyName.REPLICATION_SOURCE)));
			if (offers.Any())
			{
				result = Trading.GetPropertyValueAs<string>(offers.First(), OffersPropertyNames.PropertyName.STORAGE);
				return true;
			}

			return false;
		}

		public IArchiveBindingImpl CreateBindingImpl(ThOfferType offerType, Offer offer)
		{
			var bindingName = GuardBl.ArgumentNotNull(
				Trading.GetPropertyValueAs<string>(offer, OffersPropertyNames.PropertyName.BINDING_NAME), "bindingName");
			// Names not starting with "hosts" are treated as relative and qualified against the
			// archive's name.
			if (!bindingName.StartsWith("hosts"))
			{
				var converter = new RelativeNamesConverter(_archive.Name);
				bindingName = converter.Qualify(bindingName);
			}

			var srcType = ThOfferType.Make("StorageSource");
			if (string.Equals(offerType.TypeName, srcType.TypeName, StringComparison.OrdinalIgnoreCase))
			{
				if (Trading.ContainsProperty(offer, OffersPropertyNames.PropertyName.REPLICATION_SOURCE))
				{
					var replicationSource = Trading.GetPropertyValueAs<string>(offer, OffersPropertyNames.PropertyName.REPLICATION_SOURCE);
					return new ReplicationArchiveBinding(bindingName, _archive, replicationSource, ArchiveWriteMode.Permanent);
				}
				else
				{
					return new StorageArchiveBinding(bindingName, _archive);
				}
			}
			else
			{
				// defaultState true later gives Permanent, false gives Controllable.
				var writeMode = Trading.GetPropertyValueAs<bool>(offer, "defaultState");
				var reserveSource = Trading.GetPropertyValueAs<string>(offer, OffersPropertyNames.PropertyName.RESERVE_SOURCE);
				var host = _archive.Host as Host;
				if (host == null)
				{
					Log.Warn("Can't cast IArchive.Host to Host");
					return null;
				}
				
				var sourceArchiveName = string.Empty;
				if (!GetSourceArchiveName(host, reserveSource, ref sourceArchiveName))
				{
					// Fallback when no offer matches: a reserve source whose parent is another
					// host gets its access point replaced with MultimediaStorage, while one under
					// this host leaves the source name empty.
					var srcName = ObjectName.Parse(reserveSource);
					if (srcName.ObjectParent != host.Name)
					{
						sourceArchiveName = srcName.ReplaceAccessPoint("MultimediaStorage").ToString();
					}
				}

				// An empty source is only logged; the replication binding is still created with
				// it.
				if (sourceArchiveName.Length == 0)
				{
					Log.Warn("sourceArchiveName of is empty! <{0}>, <{1}>", bindingName, reserveSource);
				}
				return new ReplicationArchiveBinding(bindingName, _archive, sourceArchiveName, writeMode ? ArchiveWriteMode.Permanent : ArchiveWriteMode.Controllable);
			}
		}

		private void checkBindingName(string bindingName)
		{
			if (!ArchiveBinding.IsSimilarToCameraName(bindingName))
			{
				Log.Error("Specified name <{0}> is not sumilary to ip device name", bindingName);
			}
		}
	}
}
