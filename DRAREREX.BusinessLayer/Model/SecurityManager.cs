using System;
using System.Collections.Generic;
using System.Linq;
using DRAREREX.BusinessLayer.Contracts.Security;
using DRAREREX.Framework.BaseUtils;
using garvito.ngp.BusinessLayer;
using garvito.ngp.Common;

namespace DRAREREX.BusinessLayer.Model
{
    /// <summary>
    /// The managed security manager of a signed-in user, over 044's security information: the users and roles of
    /// the security configuration (read at each call), a role being unrestricted when its global permissions hold
    /// the super user's; renames and passwords go to the server (passwords encoded as the server keeps them).
    /// </summary>
    public class SecurityManager : ISecurityManager
    {
        /// <summary>The operation whose global permission makes a role unrestricted (the super user's).</summary>
        public static readonly Guid SuperUserPermissionId = new Guid("DA354BBF-7BA7-4A9E-B8EE-99F5F7364574");

        private readonly ISecurityInfoProvider _securityInfoProvider;

        public SecurityManager(ISecurityInfoProvider securityInfoProvider, IUserSession session)
        {
            _securityInfoProvider = Guard.ArgumentNotNull(securityInfoProvider, "securityInfoProvider");
            Session = Guard.ArgumentNotNull(session, "session");
        }

        public IUserSession Session { get; }

        public IUser CurrentUser => new User(Session.UserId, Session.Login);

        public IEnumerable<IRole> Roles
        {
            get
            {
                var config = _securityInfoProvider.LoadConfiguration();
                var permissions = _securityInfoProvider.LoadGlobalPermissions();
                var users = (config.Users ?? new UserInfo[0]).ToDictionary(o => o.Id, o => new User(o.Id, o.Name));
                var assignments = config.UserAssignments ?? new UserAssignment[0];
                return (config.Roles ?? new RoleInfo[0]).Select(role => new Role(
                    role.Name,
                    permissions.Any(p => p.RoleId == role.Id && p.OperationsId != null && p.OperationsId.Contains(SuperUserPermissionId)),
                    assignments.Where(a => a.RoleId == role.Id && users.ContainsKey(a.UserId)).Select(a => (IUser)users[a.UserId]).ToList()))
                    .ToList();
            }
        }

        public void Rename(Guid sid, string newName)
        {
            var user = _securityInfoProvider.LoadConfiguration().Users.First(o => o.Id == sid);
            user.Name = newName;
            _securityInfoProvider.UpdateConfig(new SecurityConfigPacket { ModifiedUsers = new[] { user } });
        }

        public void SetPassword(Guid sid, string password)
        {
            _securityInfoProvider.SetPasswords(new[] { new KeyValuePair<Guid, string>(sid, CryptoHelper.EncodePassword(password)) });
        }

        private class User : IUser
        {
            public User(Guid sid, string name)
            {
                Sid = sid;
                Name = name;
            }

            public Guid Sid { get; }

            public string Name { get; }

            public override bool Equals(object obj)
            {
                var user = obj as IUser;
                return user != null && user.Sid == Sid;
            }

            public override int GetHashCode()
            {
                return Sid.GetHashCode();
            }
        }

        private class Role : IRole, IPermissionCollection
        {
            public Role(string name, bool isUnrestricted, ICollection<IUser> users)
            {
                Name = name;
                IsUnrestricted = isUnrestricted;
                Users = users;
            }

            public string Name { get; }

            public IPermissionCollection PermissionCollection => this;

            public ICollection<IUser> Users { get; }

            public bool IsUnrestricted { get; }
        }
    }
}
