/*
 * Wires archive creation and deletion into the host's service-provider model. ArchiveCollection
 * hands out an ArchiveCollectionFactory bound to its host. The factory exposes a settings object
 * built over its ArchiveCreationParams, and Create checks license limits, then builds and starts
 * the archive service on those parameters' volumes. Deleting an archive first runs each binding's
 * removal action, and removing one by name raises ArchiveRemoved.
 */
using System.Linq;
using System.Collections.Generic;

using System;

using garvito.ngp.BusinessLayer.Archive;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
	internal class ArchiveCollectionFactory : IConfigurableFactoryMethod
	{
		private readonly ConfiguratorInterface.IAdminClientHelper _adminHelper;
		private readonly ArchiveCreationParams _params;
		private readonly Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.Settings _settings;
		private readonly Host _host;

		public ArchiveCollectionFactory(string hostName,
			ConfiguratorInterface.IAdminClientHelper adminHelper,
			Host host)
		{
			_adminHelper = adminHelper;
			_params = new ArchiveCreationParams(hostName);
			_settings = new Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.Settings(_params);
			_host = host;
		}

		public string Id
		{
			get;
			set;
		}

		public string Name
		{
			get;
			set;
		}

		public string ServerId 
		{
			get;
			set;
		}

		public Drarerex.Ngp.BusinessLayer.Configuration.ISettings CreateParameters { get { return _settings; } }

		private void checkLicenseRestriction()
		{
			var restrictions = new List<IRestriction>();
			restrictions.Add(new Restriction(LicensedFeatureType.ARCHIVE, 1));
			long space = 0;
			// Storage depth is total volume size in whole GiB, truncated by integer division:
			// volumes of 1 GiB and 512 MiB (1610612736 bytes) count as 1.
			_params.Volumes.ToList().ForEach(v => space += (long)v.Key.Size);
			restrictions.Add(new Restriction(LicensedFeatureType.STORAGE_DEPTH, (int)(space / 1024 / 1024 / 1024)));
			((LicenseRestrictionChecker)_host.Domain.LicenseRestrictionChecker).CheckFeatureRestriction(_host.Name, restrictions);
		}
		
		public void Create(ComponentCreationParameters callback)
		{
			// The callback argument is not used.
			Create();
		}

		public void Create()
		{
			checkLicenseRestriction();
			var archive = new Archive(_params, _adminHelper, _host);
			try
			{
				archive.CreateServiceAndRun(_params.Volumes);
			}
			catch(Exception ex)
			{
				garvito.ngp.Common.Logging.Log.Error(ex);
				// Rethrows after logging so the caller still sees the failure.
				throw;
			}

		}

		public Drarerex.Ngp.BusinessLayer.Configuration.UnitCreationFlags CreationFlags
		{
			get { return Drarerex.Ngp.BusinessLayer.Configuration.UnitCreationFlags.CREATION_FLAG_CREATION_PAGE_UNAVAILABLE; }
		}
	}

	internal class ArchiveCollection : TypedServiceProvider<IArchive>, IArchiveRemovedNotifier
	{
		private readonly string _hostName;
		private readonly ConfiguratorInterface.IAdminClientHelper _adminHelper;

		public ArchiveCollection(string hostName,
			ConfiguratorInterface.IAdminClientHelper adminHelper, Host host)
			: base(host)
		{
			_hostName = hostName;
			_adminHelper = adminHelper;
		}
				
		public override IConfigurableFactoryMethod CreateFactoryMethod()
		{
			return new ArchiveCollectionFactory(_hostName, _adminHelper, HostImpl);
		}

		public override void Delete(IArchive archive)
		{
			// ToList takes a snapshot before any RemoveAction runs; bindings that are not
			// IArchiveBindingImpl are skipped.
			var bindings = archive.GetAllBindings().OfType<IArchiveBindingImpl>().ToList();
			foreach (var binding in bindings)
			{
				binding.RemoveAction();
			}

			// Service deletion applies only to the concrete Archive type; other IArchive
			// implementations just lose their bindings.
			var archiveImpl = archive as Archive;
			if (archiveImpl != null)
			{
				archiveImpl.DeleteService();
			}
		}

		public override void Remove(string name)
		{
			// The event fires only after base removal returns, carrying the removed name.
			base.Remove(name);
			Common.EventCallHelper.Call(ArchiveRemoved, this, new ArchiveRemovedEventArgs(name));
		}

		public event EventHandler<ArchiveRemovedEventArgs> ArchiveRemoved;
	}

	public class ArchiveRemovedEventArgs : EventArgs
	{
		public ArchiveRemovedEventArgs(string archiveName)
		{
			ArchiveName = archiveName;
		}

		public string ArchiveName { get; private set; }
	}
}
