using System;
using System.Collections.Generic;

namespace DRAREREX.BusinessLayer.Contracts.Security
{
    /// <summary>The users and roles of the system the program is signed in to, and the signed-in user.</summary>
    public interface ISecurityManager
    {
        IUser CurrentUser { get; }

        IEnumerable<IRole> Roles { get; }

        /// <summary>Gives the user (by its id) a new login name.</summary>
        void Rename(Guid sid, string newName);

        void SetPassword(Guid sid, string password);
    }

    public interface IUser
    {
        Guid Sid { get; }

        string Name { get; }
    }

    public interface IRole
    {
        string Name { get; }

        IPermissionCollection PermissionCollection { get; }

        /// <summary>The users the role is assigned to.</summary>
        ICollection<IUser> Users { get; }
    }

    public interface IPermissionCollection
    {
        /// <summary>Whether the role holds the super user's permission (all operations on all objects).</summary>
        bool IsUnrestricted { get; }
    }
}
