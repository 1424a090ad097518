/*
 * Declares the root entry point. IRoot is disposable and exposes the domain, a config critical
 * section, sponsor host events and details, audio inputs, and the security provider.
 * IpInterfaceAddress pairs an IPAddress with a one-byte mask. NativeBLConnectionInfo carries
 * realm, certificate and endpoint strings. ISecurityInfoProvider loads and updates the security
 * config and permissions, sets and checks passwords, and authenticates a login into an
 * IUserSession.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Drarerex.Ngp.BusinessLayer.Configuration;
using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer
{
    ////////////////////////////////////////////////////////////////////////////////

    public struct IpInterfaceAddress
    {
        public System.Net.IPAddress Address;
        /// <summary>
        /// A byte, so it holds values from 0 to 255 only.
        /// </summary>
        public byte Mask;
    }


    ////////////////////////////////////////////////////////////////////////////////
    public interface IRoot : IDisposable
	{
		ICorbaRoot CorbaRoot
		{
			get;
		}
		/// <summary>
		/// Accessor to the known NGP domain.
		/// </summary>
		[Category("General"),
		Description("Accessor to the known NGP domain")
		]
		IDomain Domain
		{
			get;
		}

	    /// <summary>
	    /// Takes a new id string and returns an IDomain.
	    /// </summary>
	    IDomain Proclaim(string newId);

        /// <summary>
        /// Returned as IDisposable, so a using block can bound the section's scope.
        /// </summary>
        IDisposable CreateConfigCriticalSection();

		event ApplyingDeferredChangesErrorDelegate onApplyingDeferredChangesError;
                
        event InvalidSponsorHostDelegate OnInvalidSponsorHost;
                
        event SponsorHostDomainChangedDelegate OnSponsorHostDomainChanged;

        IEnumerable<IAudioCardInfo> AudioInputDevices { get; }

        ISecurityInfoProvider SecurityInfoProvider { get; } 

        /// <summary>
        /// Declared as an on/off pair with DeactivateBatchLoader.
        /// </summary>
        void ActivateBatchLoader();
        void DeactivateBatchLoader();

        void DisableObjectCollections();

        /// <summary>
        /// Returns the address and port separately through out parameters.
        /// </summary>
        void GetSponsorNodeAddressInfo(out string address, out int port);

        /// <summary>
        /// Download package from current sponsor to provided path
        /// </summary>
        /// <param name="destinationFile">Target package file path</param>
        /// <param name="progress">Delegate to receive download progress data. Use NULL - to\skip progress notification</param>
        void DownloadInstallerPackage(string destinationFile, PackageDownloadProgressDelegate progress);
        Dictionary<string, string> SponsorHostPlatformInfo();
        NativeBLConnectionInfo GetNativeBlConnectionInfo();
        MarshalByRefObject ResolveCorbaObject(string acessPoint);
    }
    /// <summary>
    /// Three plain string fields with no checks, so null or empty values pass through unchanged.
    /// </summary>
    public struct NativeBLConnectionInfo
    {
       public String Realm;
       public String Certificate;
       public String Endpoints;
    };

    public interface ISecurityInfoProvider
    {
        SecurityConfig LoadConfiguration();
        void UpdateConfig(SecurityConfigPacket scp);
        void SetPasswords(KeyValuePair<Guid, string>[] users2pass);
        /// <summary>
        /// Unlike SetPasswords, this returns a SetPasswordError for each affected user, keyed by
        /// user Guid.
        /// </summary>
        Dictionary<Guid, SetPasswordError> SetPasswordsEx(User2PwdData[] users2pass);
        SetPasswordError CheckPassword(User2PwdData users2pass);
        GlobalRolePermissions[] LoadGlobalPermissions();
        void UpdateGlobalPermissions(Guid RoleId, Guid[] OperationsId, string[] Restricitons);
        /// <summary>
        /// This overload takes an array of roles; the one above updates a single role from separate
        /// arrays.
        /// </summary>
        void UpdateGlobalPermissions(GlobalRolePermissions[] rolePermissions);
        /// <summary>
        /// The session it returns is IDisposable, so the caller owns it.
        /// </summary>
        IUserSession Authenticate(string login, string password);
        void VerifyCurrentUserPassword(string login, string password);
        bool IsInTimezone(Guid tzId);
    }
    
	////////////////////////////////////////////////////////////////////////////////
}
