using System;
using DRAREREX.BusinessLayer.Contracts.Security;
using DRAREREX.BusinessLayer.Model;

namespace DRAREREX.BusinessLayer.Contracts
{
    /// <summary>A program's access to the system it connected to: the roots and the signed-in user's security manager.</summary>
    public interface IBusinessLayerProvider : IDisposable
    {
        RootCollection RootCollection { get; }

        /// <summary>The security manager of the signed-in user; null until Login succeeds.</summary>
        ISecurityManager MainSecurityManager { get; }

        AuthenticationErrorCode Login(string userName, string password);

        void Logout(ISecurityManager securityManager);

        /// <summary>Prepares what needs the signed-in user (the domain's licence restrictions).</summary>
        void AfterLoginInitialization();

        /// <summary>The product of the sponsor node's licence.</summary>
        ProductType GetProductType();
    }
}
