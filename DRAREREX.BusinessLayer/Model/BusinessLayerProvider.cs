using System;
using DRAREREX.BusinessLayer.Contracts;
using DRAREREX.BusinessLayer.Contracts.Security;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.Logging;
using garvito.ngp.BusinessLayer;

namespace DRAREREX.BusinessLayer.Model
{
    /// <summary>
    /// A program's access to the system through its main root: the sign-in (044's security information, its
    /// refusals and the session's demands turned into AuthenticationErrorCode), the signed-in user's security
    /// manager, and the sponsor node's product. Disposing it ends the session, and the root where it owns it.
    /// </summary>
    public class BusinessLayerProvider : IBusinessLayerProvider
    {
        private readonly bool _ownsRoot;
        private SecurityManager _securityManager;

        public BusinessLayerProvider(RootCollection rootCollection, bool ownsRoot)
        {
            RootCollection = Guard.ArgumentNotNull(rootCollection, "rootCollection");
            _ownsRoot = ownsRoot;
        }

        public RootCollection RootCollection { get; }

        public ISecurityManager MainSecurityManager => _securityManager;

        public AuthenticationErrorCode Login(string userName, string password)
        {
            var securityInfoProvider = RootCollection.MainRoot.Root.SecurityInfoProvider;
            IUserSession session;
            try
            {
                session = securityInfoProvider.Authenticate(userName, password);
            }
            catch (AuthenticationException ex)
            {
                Log.Warn("[BusinessLayerProvider]: The sign-in of {0} is refused: {1}", userName, ex.Code);
                return toErrorCode(ex.Code);
            }

            if (session.Role.Id == Guid.Empty)
            {
                session.Dispose();
                return AuthenticationErrorCode.MissingUserRole;
            }

            _securityManager = new SecurityManager(securityInfoProvider, session);
            switch (session.Flags)
            {
                case AdditionalAuthFlags.MustChangeCredentials:
                    return AuthenticationErrorCode.MustChangeInvalidPassword;
                case AdditionalAuthFlags.PasswordExpired:
                case AdditionalAuthFlags.PasswordMustBeChanged:
                    return AuthenticationErrorCode.PasswordExpired;
                case AdditionalAuthFlags.Blocked:
                case AdditionalAuthFlags.UserLocked:
                    return AuthenticationErrorCode.UserLocked;
                default:
                    return AuthenticationErrorCode.Success;
            }
        }

        public void Logout(ISecurityManager securityManager)
        {
            if (securityManager == null || securityManager != _securityManager)
                return;
            _securityManager.Session.Dispose();
            _securityManager = null;
        }

        public void AfterLoginInitialization()
        {
            var domain = RootCollection.MainDomain;
            if (domain != null && !domain.LicenseRestrictionChecker.IsStarted)
                domain.LicenseRestrictionChecker.Start();
        }

        public ProductType GetProductType()
        {
            var host = RootCollection.MainRoot.GetSponsorHost();
            return host == null ? ProductType.NoProduct : host.GetProductType();
        }

        public void Dispose()
        {
            Logout(_securityManager);
            if (_ownsRoot)
                RootCollection.MainRoot.Root.Dispose();
        }

        private static AuthenticationErrorCode toErrorCode(AuthenticationException.ErrorCode code)
        {
            switch (code)
            {
                case AuthenticationException.ErrorCode.WrongCredentials: return AuthenticationErrorCode.InvalidUserOrPassword;
                case AuthenticationException.ErrorCode.TimezoneDenied: return AuthenticationErrorCode.TimezoneDenied;
                case AuthenticationException.ErrorCode.UserLocked: return AuthenticationErrorCode.UserLocked;
                case AuthenticationException.ErrorCode.IPBlocked: return AuthenticationErrorCode.IpBlocked;
                case AuthenticationException.ErrorCode.AlreadyLogged: return AuthenticationErrorCode.UserAlreadyLoggedIn;
                case AuthenticationException.ErrorCode.PasswordExpired: return AuthenticationErrorCode.PasswordExpired;
                default: return AuthenticationErrorCode.GeneralError;
            }
        }
    }
}
