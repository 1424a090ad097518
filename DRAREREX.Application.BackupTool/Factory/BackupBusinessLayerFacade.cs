namespace DRAREREX.Application.BackupTool.Factory
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using DRAREREX.Application.BackupTool.Contracts;
	using DRAREREX.BusinessLayer.Contracts;
	using DRAREREX.BusinessLayer.Contracts.Security;
	using DRAREREX.BusinessLayer.Model;
	using DRAREREX.Framework.BaseUtils.Logging;
	using DRAREREX.Framework.Utility;
	using garvito.ngp.BusinessLayer;

	/// <summary>
	/// The backup tool's access to the system: 044's root at the server the login page names (its endpoints, or a
	/// host and port, 20111 by default) and the sign-in through it. It is connected when the server belongs to a
	/// domain; the backups and restores go through the root's processors (IBackupRestoreProcessorFactory), which
	/// run ngpsh at its endpoints (Url). Disposing it signs out and closes the root.
	/// </summary>
	public class BackupBusinessLayerFacade : IBackupBusinessLayerFacade
	{
		private const int DEFAULT_PORT = 20111;

		private IBusinessLayerProvider _businessLayerProvider;

		private IRoot _root;

		public BackupBusinessLayerFacade(string url, string hostName, int port = 0)
		{
			Log.Info("[BackupBusinessLayerFacade]: ctor - Creating root");

			var connectionNode = new ConnectionNode(hostName, url, port, "", null);
			_root = !string.IsNullOrEmpty(url)
				? RootContainer.CreateRoot(url)
				: RootContainer.CreateRoot(hostName, port == 0 ? DEFAULT_PORT : port);

			int sponsorPort;
			string endpoints;
			_root.GetSponsorNodeAddressInfo(out endpoints, out sponsorPort);
			Url = endpoints;

			if (_root.Domain == null)
			{
				return;
			}

			_businessLayerProvider = new BusinessLayerProvider(new RootCollection(_root, connectionNode), true);
			Log.Info("[BackupBusinessLayerFacade]: ctor - Root created");
			IsConnected = true;
		}

		public void Dispose()
		{
			IsConnected = false;
			if (_businessLayerProvider != null)
			{
				_businessLayerProvider.Dispose();
				_businessLayerProvider = null;
			}
			else if (_root != null)
			{
				_root.Dispose();
			}
			_root = null;
		}

		public IRoot Root
		{
			get { return _root; }
		}

		public string SponsorHostName
		{
			get { return _root.Domain.SponsorNode.Name; }
		}

		public string DomainName
		{
			get { return _root.Domain.GetDisplayName(); }
		}

		public IList<string> HostNames
		{
			get { return _root.Domain.Hosts.Select(host => host.Name).ToList(); }
		}

		public bool IsConnected { get; private set; }

		/// <summary>The endpoints of the server the root reached ("iiop:1.2@host:port"); kept after Dispose.</summary>
		public string Url { get; private set; }

		public ProductType ProductType
		{
			get { return _businessLayerProvider.GetProductType(); }
		}

		public string CurrentHostProductTypeLocalizedString
		{
			get
			{
				IHost host = _businessLayerProvider.RootCollection.MainRoot.GetSponsorHost();
				if (host == null)
				{
					return string.Empty;
				}

				return ProductType == ProductType.NoProduct
					? host.LicenseServiceClient.LicenseServiceStatus.ToLocalizedString()
					: host.GetProductType().ToLocalizedString();
			}
		}

		public ISecurityManager MainSecurityManager
		{
			get { return _businessLayerProvider.MainSecurityManager; }
		}

		public AuthenticationErrorCode Login(string userName, string password)
		{
			return _businessLayerProvider.Login(userName, password);
		}

		public void Logout()
		{
			_businessLayerProvider.Logout(_businessLayerProvider.MainSecurityManager);
		}

		public void AfterLoginInitialization()
		{
			_businessLayerProvider.AfterLoginInitialization();
		}

		/// <summary>Whether the signed-in user may back up and restore: a user of an unrestricted (administrators') role.</summary>
		public bool isRightsAllowed()
		{
			var securityManager = _businessLayerProvider.MainSecurityManager;
			return securityManager != null
				&& securityManager.Roles.Any(o => o.PermissionCollection.IsUnrestricted && o.Users.Contains(securityManager.CurrentUser));
		}
	}
}
