namespace DRAREREX.Application.BackupTool.Contracts
{
    using System;
    using System.Collections.Generic;
    
	using garvito.ngp.BusinessLayer;
    using DRAREREX.BusinessLayer.Contracts;
	using DRAREREX.BusinessLayer.Contracts.Security;

    /// <summary>
    /// Backup BusinessLayer's facade interface.
    /// </summary>
    public interface IBackupBusinessLayerFacade : IDisposable
    {
        /// <summary>
        /// Gets the root.
        /// </summary>
        IRoot Root { get; }
		
        /// <summary>
        /// Gets the sponsor host name.
        /// </summary>
        string SponsorHostName { get; }

        /// <summary>
        /// Gets the domain name.
        /// </summary>
        string DomainName { get; }

        /// <summary>
        /// Gets the host names.
        /// </summary>
        IList<string> HostNames { get; }

        /// <summary>
        /// Logins the specified user name.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <returns>AuthenticationErrorCode for login errors.</returns>
        AuthenticationErrorCode Login(string userName, string password);

        /// <summary>
        /// Logouts this instance.
        /// </summary>
        void Logout();

        /// <summary>
        /// Performs operations after successfull login.
        /// </summary>
        void AfterLoginInitialization();

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
        bool IsConnected { get; }

        /// <summary>
        /// Gets the URL.
        /// </summary>
        /// <value>The URL.</value>
        string Url { get; }

        /// <summary>
        /// Gets the current product type of the server.
        /// </summary>
        /// <value>Current product type of the server.</value>
        ProductType ProductType { get; }

        /// <summary>
        /// Gets the localized name of the current host product type.
        /// </summary>
        string CurrentHostProductTypeLocalizedString { get; }

        /// <summary>
        /// Gets the main security manager.
        /// </summary>
        /// <value>The main security manager.</value>
        ISecurityManager MainSecurityManager { get; }
    }
}
