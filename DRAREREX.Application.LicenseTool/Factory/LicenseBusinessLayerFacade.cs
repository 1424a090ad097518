/*
 * Connects to a license server, either by URL or by host name and port, and builds one business
 * layer provider over it that every later query and action goes through. It reads license and
 * product state for the domain and the current host, and it builds activation request text from
 * per-host feature counts. It also pushes or drops activation keys on the current host and loads
 * and saves key or request text as ASCII files. The provider and root fields are shared by all
 * members and are only set when the constructor finds a domain, so most members need IsConnected
 * to be true before use.
 */
namespace DRAREREX.Application.LicenseTool.Factory
{
	using DRAREREX.Application.LicenseTool.BusinessLayer;
	using DRAREREX.Application.LicenseTool.Contracts;
	using DRAREREX.Application.LicenseTool.States;
	using DRAREREX.BusinessLayer.Contracts;
	using DRAREREX.BusinessLayer.Contracts.Base;
	using DRAREREX.BusinessLayer.Contracts.Security;
	using DRAREREX.BusinessLayer.Model;
	using DRAREREX.BusinessLayer.Utility;
	using DRAREREX.Framework.BaseUtils;
	using DRAREREX.Framework.BaseUtils.Logging;
	using DRAREREX.Framework.UI.LocalizableResources;
	using DRAREREX.Framework.UI.Utility;
	using DRAREREX.Framework.Utility;
	using garvito.ngp.BusinessLayer;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Text;
	using System.Threading;
	using DependencyInjector = DRAREREX.Framework.Utility.DependencyInjector;

	/// <summary>
	/// Facade for the license tool's domain, host, key and file operations; one instance owns one
	/// root connection and one registered provider.
	/// </summary>
	public class LicenseBusinessLayerFacade : ILicenseBusinessLayerFacade
	{
		/// <summary>
		/// Every key and request file is read and written with this encoding, so loading and saving
		/// round-trip the same bytes.
		/// </summary>
		public static readonly Encoding DefaultEncoding = Encoding.ASCII;

		/// <summary>
		/// The path is relative, so getFullFilePath resolves it against the process's current
		/// directory.
		/// </summary>
		private const string DEMO_KEY_PATH = @"..\zeroconf\demo-license.key";

		/// <summary>
		/// Longest time DistributeActivationKey waits for a status change event before it reads the
		/// status anyway.
		/// </summary>
		private const int TIMEOUT_FOR_WAITING_NEW_LICENSE_SERVICE_STATUS_MS = 10000;

		private IBusinessLayerProvider _businessLayerProvider;
		
		private IRoot _root;

		/// <summary>
		/// A non-empty url takes priority; otherwise hostName and port are used, and a port of 0
		/// falls back to 20111.
		/// </summary>
		public LicenseBusinessLayerFacade(string url, string hostName, int port = 0)
		{
			Log.Info("[LicenseBusinessLayerFacade]: ctor - Creating root");

			var connectionNode = new ConnectionNode(hostName, url, port, "", null);
			_root = !string.IsNullOrEmpty(url)
				? RootContainer.CreateRoot(url)
				: RootContainer.CreateRoot(hostName, port == 0 ? 20111 : port);

			// Without a domain the constructor stops here, leaving the provider null and
			// IsConnected false; members that dereference the provider cannot be used on such an
			// instance.
			if (_root.Domain == null)
			{
				return;
			}

			var rootCollection = new RootCollection(_root, connectionNode);
			Log.Info("[LicenseBusinessLayerFacade]: ctor - Root created");

			// The provider is assigned inside the delegate passed to the UI-thread marshalling
			// helper, and the registration below reads the field afterwards, so it relies on that
			// delegate having already run.
			DependencyInjector.ServiceLocator.GetInstance<ISynchronizeInvoke>().SyncMarshalToUIThreadIfRequired(() => _businessLayerProvider = new BusinessLayerProvider(rootCollection, false));

			DependencyInjector.ServiceLocator.RegisterInstance(_businessLayerProvider);

			// The restriction checker is started only if it is not already running, so building a
			// second facade over an already started domain does not start it again.
			if ((MainDomain != null) && (!MainDomain.LicenseRestrictionChecker.IsStarted))
			{
				MainDomain.LicenseRestrictionChecker.Start();
			}

			IsConnected = true;
		}

		/// <summary>
		/// Unregisters and disposes the provider through the service locator, then disposes the
		/// root; nulling the root keeps a repeated Dispose from disposing it twice.
		/// </summary>
		public void Dispose()
		{
			DependencyInjector.ServiceLocator.UnregisterAndDispose(_businessLayerProvider);
			if (_root != null)
			{
				_root.Dispose();
				_root = null;
			}
		}

		#region Public properties
		
		public bool IsConnected { get; private set; }

		/// <summary>
		/// True only when the current host exists and its license service status is Succeeded.
		/// </summary>
		public bool IsSystemUpgrade
		{
			get { return isSystemActivated(); }
		}

		/// <summary>
		/// NoKey, ExpiredKey and TamperedKey all count as having no usable key; a missing current
		/// host gives false.
		/// </summary>
		public bool IsNoKey
		{
			get { return isNoKey(); }
		}

		/// <summary>
		/// Returns an empty string when there is no sponsor host.
		/// </summary>
		public string CurrentHostProductTypeLocalizedString
		{
			get
			{
				string result = string.Empty;

				IHost host = _businessLayerProvider.RootCollection.MainRoot.GetSponsorHost();
				if (host != null)
				{
					LicenseServiceStatus licenseServiceStatus = host.LicenseServiceClient.LicenseServiceStatus;
					
					ProductType hostProductType = host.GetProductType();
					// The branch tests the facade's ProductType from the provider, not
					// hostProductType: with NoProduct the license status text is shown, otherwise
					// the host's product type text.
					if (ProductType == ProductType.NoProduct)
					{
						result = licenseServiceStatus.ToLocalizedString();	
					}
					else
					{
						result = hostProductType.ToLocalizedString();
					}
				}

				return result;
			}
		}

		public ProductType ProductType
		{
			get { return _businessLayerProvider.GetProductType(); }
		}

		public ISecurityManager MainSecurityManager
		{
			get { return _businessLayerProvider.MainSecurityManager; }
		}

		#endregion
		#region Public methods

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

		/// <summary>
		/// True when any role with unrestricted permissions lists the current user among its users.
		/// </summary>
		public bool IsAdminRole
		{ 
			get 
			{
				return _businessLayerProvider.MainSecurityManager.Roles.Any(o => o.PermissionCollection.IsUnrestricted && o.Users.Contains(_businessLayerProvider.MainSecurityManager.CurrentUser));
			}
		}

		/// <summary>
		/// Reads the "ProductId" attribute out of the main domain's license key.
		/// </summary>
		public string GetCurrentProductId()
		{
			return _businessLayerProvider.RootCollection.MainDomain.License.GetKeyAttributeValue("ProductId");
		}

		/// <summary>
		/// Builds one restriction per host of the main domain and materialises the list at once, so
		/// each host's status is read only here.
		/// </summary>
		public IEnumerable<IHostRestriction> GetDomainRestrictionsByHostRestrictions()
		{
			return _businessLayerProvider.RootCollection.MainDomain.Hosts.Select(getHostRestrictionByHostRestrictions).ToList();
		}

		/// <summary>
		/// True as soon as any camera on any domain host reports VMDA recording as available.
		/// </summary>
		public bool IsVmdaRecordingAvailable()
		{
			return _businessLayerProvider.RootCollection.MainDomain.Hosts.Any(isVmdaRecordingAvailable);
		}

		private static bool isVmdaRecordingAvailable(IHost host)
		{
			return host.Cameras.Any(camera => camera.CheckVmdaRecordingAvailable());
		}

		/// <summary>
		/// The restriction string is built once for both modes. Manual mode names only the hosts in
		/// enabledHostRestrictions, while auto-generation covers all domain hosts; both use the
		/// sponsor host's addresses.
		/// </summary>
		public string GetActivationRequest(IEnumerable<IHostRestriction> enabledHostRestrictions, string productId, bool isAutoGeneration)
		{
			string restrictionsString = buildRestrictionsStringForSpecifiedHosts(enabledHostRestrictions);

			if (!isAutoGeneration)
			{
				return LSToolFacade.CreateLicenseDocumentForSpecificHosts(enabledHostRestrictions.Select(restriction => restriction.HostName).ToArray(),
					_businessLayerProvider.RootCollection.MainRoot.GetSponsorHost().Addresses,
					restrictionsString,
					productId);
			}
			else
			{
				return LSToolFacade.CreateLicenseDocumentForAllDomainHosts(_businessLayerProvider.RootCollection.MainRoot.GetSponsorHost().Addresses,
					restrictionsString,
					productId);
			}
		}

		/// <summary>
		/// Builds a request for the current host alone with fixed counts and an empty product id;
		/// returns an empty string when the current host is not in the domain.
		/// </summary>
		public string GetActivationRequestForObvetixStartActivation()
		{
			IHost host = GetCurrentHost();

			if (host != null)
			{
				string restrictionString = getObvetixStartHostRestrictionsString(host);

				return LSToolFacade.CreateLicenseDocumentForSpecificHosts(new[] { host.Name },
				   _businessLayerProvider.RootCollection.MainRoot.GetSponsorHost().Addresses,
				   restrictionString,
				   string.Empty);
			}

			return string.Empty;
		}

		/// <summary>
		/// Fixed counts: VideoDevice 1 and Channel 4, written under the given host's name.
		/// </summary>
		private static string getObvetixStartHostRestrictionsString(IHost host)
		{
			var restrictions = new Dictionary<LicensedFeatureType, int>();

			restrictions.Add(LicensedFeatureType.VideoDevice, 1);
			restrictions.Add(LicensedFeatureType.Channel, 4);

			return convertRestrictionsToString(restrictions, host.Name);
		}

		/// <summary>
		/// Director gets cameras plus NVR16 devices, e.g. 8 cameras and 2 NVR16 devices give 10,
		/// and ArchiveMask takes the text count.
		/// </summary>
		private static string convertHostRestrictionToString(IHostRestriction restriction)
		{
			int deviceNvr16Count = restriction.CameraCount + restriction.DeviceNVR16Count;

			var restrictions = new Dictionary<LicensedFeatureType, int>()
				{
					{ LicensedFeatureType.Channel, restriction.CameraCount },
					{ LicensedFeatureType.ArchiveMask, restriction.TextCount },
					{ LicensedFeatureType.Director, deviceNvr16Count },
					{ LicensedFeatureType.DeviceNVR16, restriction.DeviceNVR16Count }
				};

			// For this system type the analytics plugin features all reuse the Director sum, while
			// the offline, realtime and neuro features take their own counts.
			if (ChooseLicenseUtilityModeState.SystemType == SystemType.PSimVideoAnalytics)
			{
				restrictions.Add(LicensedFeatureType.FocusStackingPlugin, deviceNvr16Count);
				restrictions.Add(LicensedFeatureType.RealityFilter, deviceNvr16Count);
				restrictions.Add(LicensedFeatureType.RealityFilterPlugin, deviceNvr16Count);
				restrictions.Add(LicensedFeatureType.DeviceProperties, deviceNvr16Count);
				restrictions.Add(LicensedFeatureType.HeatMapPlugin, deviceNvr16Count);
				restrictions.Add(LicensedFeatureType.LicensePlatePlugin, deviceNvr16Count);
				restrictions.Add(LicensedFeatureType.VmdaAdjustment, deviceNvr16Count);
				restrictions.Add(LicensedFeatureType.VmdaAnalyticsPlugin, deviceNvr16Count);
				restrictions.Add(LicensedFeatureType.OfflineAnalytics, restriction.OfflineAnalyticsCount);
				restrictions.Add(LicensedFeatureType.FaceRealTime, restriction.FaceRealtimeCount);
				restrictions.Add(LicensedFeatureType.LPRRealTime, restriction.LPRRealtimeCount);
				restrictions.Add(LicensedFeatureType.NeuroCounter, restriction.NeuroCounterCount);
				restrictions.Add(LicensedFeatureType.NeuroTracker, restriction.NeuroTrackerCount);
			}
			
			// For MVM the same plugin features take MomentQuestCount instead, and no
			// OfflineAnalytics entry is added.
			if (ChooseLicenseUtilityModeState.SystemType == SystemType.MVM)
			{
				restrictions.Add(LicensedFeatureType.FocusStackingPlugin, restriction.MomentQuestCount);
				restrictions.Add(LicensedFeatureType.RealityFilter, restriction.MomentQuestCount);
				restrictions.Add(LicensedFeatureType.RealityFilterPlugin, restriction.MomentQuestCount);
				restrictions.Add(LicensedFeatureType.DeviceProperties, restriction.MomentQuestCount);
				restrictions.Add(LicensedFeatureType.HeatMapPlugin, restriction.MomentQuestCount);
				restrictions.Add(LicensedFeatureType.LicensePlatePlugin, restriction.MomentQuestCount);
				restrictions.Add(LicensedFeatureType.VmdaAdjustment, restriction.MomentQuestCount);
				restrictions.Add(LicensedFeatureType.VmdaAnalyticsPlugin, restriction.MomentQuestCount);
				restrictions.Add(LicensedFeatureType.FaceRealTime, restriction.FaceRealtimeCount);
				restrictions.Add(LicensedFeatureType.LPRRealTime, restriction.LPRRealtimeCount);
				restrictions.Add(LicensedFeatureType.NeuroCounter, restriction.NeuroCounterCount);
				restrictions.Add(LicensedFeatureType.NeuroTracker, restriction.NeuroTrackerCount);
			}

			return convertRestrictionsToString(restrictions, restriction.Host.Name);
		}

		/// <summary>
		/// Produces "hosts.&lt;name&gt;.restr=" followed by key=value pairs joined by commas, in
		/// dictionary enumeration order.
		/// </summary>
		private static string convertRestrictionsToString(Dictionary<LicensedFeatureType, int> restrictions, string hostName)
		{
			var restrinctionStr = new StringBuilder();

			foreach (var item in restrictions)
			{
				// The first pair writes the host prefix and later pairs a comma, so an empty
				// dictionary yields an empty string with no prefix.
				if (restrinctionStr.Length > 0)
				{
					restrinctionStr.Append(",");
				}
				else
				{
					restrinctionStr.AppendFormat("hosts.{0}.restr=", hostName);
				}

				restrinctionStr.AppendFormat("{0}={1}", item.Key, item.Value);
			}

			return restrinctionStr.ToString();
		}

		public string GetActivationKey()
		{
			return _businessLayerProvider.RootCollection.MainDomain.License.LicenseKey;
		}

		/// <summary>
		/// Finds the current host, subscribes to its status changes, sends the key, waits for a
		/// status change and then checks the resulting status. Only LicenseFailedException is
		/// converted to a distribution error; the plain exceptions thrown here for a missing host
		/// or exhausted retries pass through unchanged.
		/// </summary>
		public void DistributeActivationKey(string activationKey)
		{
			try
			{
				Log.Info("[LicenseBusinesslayerFacade]: DistributeActivationKey - start key distribute");

				var host = GetCurrentHost();

				if (host == null)
				{
					throw new Exception("Activation key distribution failed.");
				}
				
				var licenseStatusMRE = new ManualResetEvent(false);
				EventHandler<LicenseServiceStatusArgs> statusHandler = (obj, args) => 
				{
					Log.Info(string.Format("license service status changed: last={0}, current={1}", args.Last, args.Current));
					licenseStatusMRE.Set();
				};

				// The handler is attached before the key is sent so that a status change raised
				// during the send still releases the wait.
				host.LicenseServiceClient.LicenseServiceStatusChanged += statusHandler;
				try
				{
					var activateCounter = 0;
					// Up to 10 attempts, 100 ms apart. If the attempt made with the counter at 9
					// succeeds, the counter stays 9 and no error is thrown; a failure there raises
					// it to 10 and the check below throws.
					while (activateCounter < 10 && !host.LicenseServiceClient.DistributeLicenseKey(activationKey))
					{
						Thread.Sleep(100);
						activateCounter++;
					}
					if (activateCounter >= 10)
					{
						throw new Exception("Activation key distribution failed."); 
					}

					// The wait's result is ignored: after a timeout the current status is still
					// read and judged.
					licenseStatusMRE.WaitOne(TIMEOUT_FOR_WAITING_NEW_LICENSE_SERVICE_STATUS_MS);
					var newStatus = host.LicenseServiceClient.LicenseServiceStatus;
					Log.Info(string.Format("license service status after wait={0}", newStatus));
					if (!newStatus.IsValid())
					{
						throw LicenseStatusException.LicenseServiceError(newStatus);
					}
				}
				finally
				{
					// Detaching in finally keeps the captured event from being signalled after
					// this call returns, whichever way it ends.
					host.LicenseServiceClient.LicenseServiceStatusChanged -= statusHandler;
				}
				Log.Info("[LicenseBusinesslayerFacade]: DistributeActivationKey - key distribute finished");
			}
			catch(LicenseFailedException ex)
			{
				Guard.RegisterException(ex, "Cannot distribute activation key.");
				throw LicenseStatusException.LicenseDistributingFailedError();
			}
		}

		/// <summary>
		/// Returns false only when the demo key file is empty. A missing or unreadable file throws
		/// from the loader, and a failed distribution throws instead of returning false.
		/// </summary>
		public bool TryDistributeDemoKey()
		{
			var demoKey = loadTextFromFile(getFullFilePath(DEMO_KEY_PATH));
			if (string.IsNullOrEmpty(demoKey))
			{
				return false;
			}

			DistributeActivationKey(demoKey);
			return true;
		}

		/// <summary>
		/// False when the current host is not found, when the drop reports false, or when it
		/// throws; the exception is registered and not rethrown.
		/// </summary>
		public bool DeleteActivationKey()
		{
			bool result = false;

			IHost host = GetCurrentHost();
			if (host != null)
			{
				Log.Info("[LicenseBusinesslayerFacade]: DeleteActivationKey - start key drop");

				try
				{
					result = host.LicenseServiceClient.DropLicenseKey();
					Log.Info("[LicenseBusinesslayerFacade]: DeleteActivationKey - key drop finished with result {0}", result);
				}
				catch (Exception exc)
				{
					Guard.RegisterException(exc, "[AdvancedModeState]: Cannot delete activation key.");
				}
			}

			return result;
		}

		public void RenameDomain(string newDomainName)
		{
			_businessLayerProvider.RootCollection.MainDomain.SetDisplayName(newDomainName);
		}

		/// <summary>
		/// Removes the sponsor host from the main domain by its name.
		/// </summary>
		public void ExcludeFromDomain()
		{
			_businessLayerProvider.RootCollection.MainDomain.RemoveHostFromDomain(_businessLayerProvider.RootCollection.MainRoot.GetSponsorHost().Name);
		}

		#endregion

		public IDomain MainDomain 
		{ 
			get
			{ 
				return _businessLayerProvider.RootCollection.MainDomain; 
			} 
		}

		public string DomainName
		{
			get
			{
				return _businessLayerProvider.RootCollection.MainDomain.GetDisplayName();
			}
		}

		public string GetActivationKeyDataFromFile(string path) 
		{ 
			return loadTextFromFile(path); 
		}

		public void SaveActivationKey(string activationKey, string pathToSaveFile)
		{
			saveTextToFile(pathToSaveFile, activationKey);
		}

		public void SaveActivationRequest(string activationRequest, string pathToSaveFile)
		{
			saveTextToFile(pathToSaveFile, activationRequest);
		}

		/// <summary>
		/// Matches the current host name case-insensitively against the main domain's hosts; null
		/// when there is no match.
		/// </summary>
		public IHost GetCurrentHost()
		{
			var hostName = getCurrentHostName();
			return _businessLayerProvider.RootCollection.MainDomain.Hosts.FirstOrDefault(host => host.Name.Equals(hostName, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Succeeded and ExpiredKey count as saveable, TamperedKey does not, and a missing host
		/// gives false.
		/// </summary>
		public bool IsSaveableLicenseServiceStatus()
		{
			var host = GetCurrentHost();
			if (host != null)
			{
				var licenseServiceStatus= host.LicenseServiceClient.LicenseServiceStatus;
				return licenseServiceStatus == LicenseServiceStatus.Succeeded
					|| licenseServiceStatus == LicenseServiceStatus.ExpiredKey;
			}

			return false;
		}
			
		#region Private methods

		/// <summary>
		/// A sponsor named "localhost" in any letter case is replaced by this machine's name so it
		/// can match a host entry; empty when there is no provider.
		/// </summary>
		private string getCurrentHostName()
		{
			if (_businessLayerProvider != null)
			{
				return "LOCALHOST".Equals(_businessLayerProvider.RootCollection.MainRoot.SponsorHostName, StringComparison.OrdinalIgnoreCase)
					? Environment.MachineName : _businessLayerProvider.RootCollection.MainRoot.SponsorHostName;
			}
			return string.Empty;
		}

		private bool isSystemActivated()
		{
			IHost host = GetCurrentHost();
			return (host != null) && (host.LicenseServiceClient.LicenseServiceStatus == LicenseServiceStatus.Succeeded); 
		}

		private bool isNoKey()
		{
			IHost host = GetCurrentHost();
			return (host != null) 
				&& ((host.LicenseServiceClient.LicenseServiceStatus == LicenseServiceStatus.NoKey) 
					|| (host.LicenseServiceClient.LicenseServiceStatus == LicenseServiceStatus.ExpiredKey)
					|| (host.LicenseServiceClient.LicenseServiceStatus == LicenseServiceStatus.TamperedKey));
		}

		/// <summary>
		/// The state is HasRestrictions only for a Succeeded status, otherwise BadHostState.
		/// Feature counts come from the domain's restriction checker, and ToDictionary throws if a
		/// feature appears twice.
		/// </summary>
		private static IHostRestriction getHostRestrictionByHostRestrictions(IHost host)
		{
			var licensedFeatures = host.Domain.LicenseRestrictionChecker.LicensedFeaturesNode(host.Name, null);
			var hostRestriction = new HostRestriction(host, 
				host.LicenseServiceClient.LicenseServiceStatus == LicenseServiceStatus.Succeeded ? 
					HostRestrictionState.HasRestrictions : HostRestrictionState.BadHostState);
			hostRestriction.SetModuleCount(licensedFeatures.ToDictionary(restriction => restriction.Feature, restriction => restriction.Count));

			return hostRestriction;
		}

		private static bool isHostLicenseCorrect(IHost host)
		{
			return (host.LicenseServiceClient.LicenseServiceStatus == LicenseServiceStatus.Succeeded)
					|| (host.LicenseServiceClient.LicenseServiceStatus == LicenseServiceStatus.ExpiredKey)
					|| (host.LicenseServiceClient.LicenseServiceStatus == LicenseServiceStatus.TamperedKey);
		}

		/// <summary>
		/// Each host segment is preceded by a space, so two hosts give " hosts.A.restr=...
		/// hosts.B.restr=..."; an empty input gives an empty string.
		/// </summary>
		private static string buildRestrictionsStringForSpecifiedHosts(IEnumerable<IHostRestriction> hostRestrictions)
		{
			var restrictionsString = new StringBuilder();

			foreach (var restriction in hostRestrictions)
			{
				restrictionsString.Append(" ");
				restrictionsString.Append(convertHostRestrictionToString(restriction));
			}

			return restrictionsString.ToString();
		}

		/// <summary>
		/// Null is rejected first; any path-resolution failure is rewrapped as a LocalizedException
		/// carrying a localized message and the original exception.
		/// </summary>
		private static string getFullFilePath(string filePath)
		{
			Guard.ArgumentNotNull(filePath, "filePath");

			try
			{
				return System.IO.Path.GetFullPath(filePath);
			}
			catch (Exception e)
			{
				throw new LocalizedException(
					string.Format("[LicenseBusinessLayerFacade]: The specified file path is incorrect: '{0}'.", filePath),
					StringResources.Global_IncorrectFilePathFormat(filePath), e);
			}
		}

		/// <summary>
		/// Read failures, including a missing file, are rewrapped as a LocalizedException naming
		/// the resolved path.
		/// </summary>
		private static string loadTextFromFile(string filePath)
		{
			Guard.ArgumentNotNull(filePath, "filePath");

			var correctFilePath = getFullFilePath(filePath);
			try
			{
				return System.IO.File.ReadAllText(correctFilePath, DefaultEncoding);
			}
			catch (Exception e)
			{
				throw new LocalizedException(
					string.Format("[LicenseBusinessLayerFacade]: Error while loading data from file: '{0}'.", correctFilePath),
					StringResources.Global_ErrorWhileLoadingDataFromFileFormat(correctFilePath), e);
			}
		}

		/// <summary>
		/// Both arguments must be non-null. An existing file is deleted before the new text is
		/// written, and any delete or write failure surfaces as a LocalizedException.
		/// </summary>
		private static void saveTextToFile(string filePath, string textToSave)
		{
			Guard.ArgumentNotNull(filePath, "filePath");
			Guard.ArgumentNotNull(textToSave, "textToSave");

			var correctFilePath = getFullFilePath(filePath);
			try
			{
				if (System.IO.File.Exists(correctFilePath))
				{
					System.IO.File.Delete(correctFilePath);
				}

				System.IO.File.WriteAllText(correctFilePath, textToSave, DefaultEncoding);
			}
			catch (Exception e)
			{
				throw new LocalizedException(
					string.Format("[LicenseBusinessLayerFacade]: Error while saving data to file: '{0}'.", correctFilePath),
					StringResources.Global_ErrorWhileSavingDataToFileFormat(correctFilePath), e);
			}
		}

		#endregion
	}
}
