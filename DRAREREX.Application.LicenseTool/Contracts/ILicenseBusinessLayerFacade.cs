/*
 * Facade contract for the licence tool's business layer, and it is disposable. It covers login,
 * logout and after-login initialization, and connection, product and host queries. It builds
 * activation requests from host restrictions. It distributes, reads, saves and deletes activation
 * keys, including from and to files. It also renames the domain or excludes it.
 */
using System;
using System.Collections.Generic;
using DRAREREX.BusinessLayer.Contracts;
using DRAREREX.BusinessLayer.Contracts.Security;
using garvito.ngp.BusinessLayer;

namespace DRAREREX.Application.LicenseTool.Contracts
{
	public interface ILicenseBusinessLayerFacade : IDisposable
	{
		AuthenticationErrorCode Login(string userName, string password);

		void Logout();

		void AfterLoginInitialization();

		bool IsConnected { get; }

		bool IsSystemUpgrade { get; }

		bool IsNoKey { get; }

		ProductType ProductType { get; }

		string CurrentHostProductTypeLocalizedString { get; }

		ISecurityManager MainSecurityManager { get; }

		string GetCurrentProductId();

		IHost GetCurrentHost();

		IEnumerable<IHostRestriction> GetDomainRestrictionsByHostRestrictions();

		string GetActivationRequest(IEnumerable<IHostRestriction> enabledHostRestrictions, string productId, bool isAutoGeneration);

		string GetActivationRequestForObvetixStartActivation();

		bool IsVmdaRecordingAvailable();

		void DistributeActivationKey(string activationKey);

		bool TryDistributeDemoKey();

		string GetActivationKey();

		bool DeleteActivationKey();

		void RenameDomain(string newDomainName);

		void ExcludeFromDomain();

		IDomain MainDomain { get; }

		string DomainName { get; }

		string GetActivationKeyDataFromFile(string path);

		void SaveActivationKey(string activationKey, string pathToSaveFile);

		void SaveActivationRequest(string activationRequest, string pathToSaveFile);

		bool IsSaveableLicenseServiceStatus();
	}
}
