// Stand-in for the vendor server's security manager (garvito.ru.InfraServer.SecurityManager
// ISecurityManager): roles, users, groups, operations, assignments and permissions held in memory and
// changed by configuration packets, passwords held as the clients send them (CryptoHelper.EncodePassword
// form), and a sign-in by challenge and response:
//   challenge = PreAuthenticate(login)
//   response  = SHA-256(challenge bytes + UTF-8 of EncodePassword(password))
//   token     = Authenticate(response, challenge, insecureToken)   (AuthFailed when they do not match)
// A token's session is renewed until it is closed (RenewSession refuses a closed or unknown one).
// It starts with one administrator, login "admin", password "admin", in the role "Administrators".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using _New = garvito.ru.InfraServer._New;
using garvito.ru.InfraServer.SecurityManager;
using omg.org.CORBA;
using omg.org.CosNaming;

namespace NgpServerStub
{
    public class SecurityServant : Servant, ISecurityManager
    {
        private const string AdminRoleId = "0c3c3a46-0e2b-4b1b-9a38-3b0d6f2f8d10";
        private const string AdminUserId = "5e0e6f5b-8f0a-4f6e-bb1f-6d4c1b7b2a01";
        /// <summary>CryptoHelper.EncodePassword("admin").</summary>
        private const string AdminPasswordHash = "efIf0RUW1o6jkegvswG1pOImvELVAP2iTILqgSw8Dsk=";
        /// <summary>The permission that the clients read as the super user's (044 SecurityInfoProvider).</summary>
        private const string SuperUserPermissionId = "da354bbf-7ba7-4a9e-b8ee-99f5f7364574";
        private const string SecurityServiceName = "security/SecurityManager.0";

        private SConfig _config;
        private readonly Dictionary<string, string> _passwords = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _challenges = new Dictionary<string, string>();
        private readonly HashSet<string> _sessions = new HashSet<string>();

        public SecurityServant()
        {
            _config = Idl.Fill(new SConfig
            {
                roles = new[] { Idl.Fill(new SRole(AdminRoleId, "Administrators", "", Guid.Empty.ToString(), "", "", "", new SRestrictions())) },
                users = new[] { Idl.Fill(new SUser { index = AdminUserId, login = "admin", name = "Administrator", dateCreated = Idl.Now(), enabled = true, ldapServerId = Guid.Empty.ToString() }) },
                userAssignments = new[] { new SUserAssignment(AdminUserId, AdminRoleId) },
            });
            _passwords[AdminUserId] = AdminPasswordHash;
        }

        /// <summary>The administrators' role holds the super user permission in the shared database.</summary>
        public static void SeedGlobalPermissions(ConfigRepo shared)
        {
            _New.SConfigPacket packet = Idl.Fill(new _New.SConfigPacket { ServiceName = new[] { new NameComponent("security", ""), new NameComponent("SecurityManager", "0") } });
            packet.Mask = _New.CONF_META.ConstVal;
            packet.Meta.AccessControlList = new[] { new _New.SPermission(AdminRoleId, SuperUserPermissionId, SecurityServiceName, "") };
            shared.Commit(new _New.SChangeSet(new[] { packet }, new _New.SConfigPacket[0], new _New.SConfigPacket[0]), "administrators");
        }

        public SConfig GetConfig()
        {
            lock (this)
                return _config;
        }

        /// <summary>Removes, replaces (by index) and adds what the packet names; a modification with MM_OVERWRITE_DATA replaces.</summary>
        public void SetConfig(SConfigPacket cp)
        {
            cp = Idl.Fill(cp);
            lock (this)
            {
                SConfig c = _config;
                c.roles = Apply(c.roles, cp.removedRoles, cp.modifiedRoles.Concat(cp.addedRoles), r => r.index);
                c.users = Apply(c.users, cp.removedUsers, cp.modifiedUsers.Concat(cp.addedUsers), u => u.index);
                c.groups = Apply(c.groups, new string[0], cp.modifiedGroups.Concat(cp.addedGroups), g => g.index);
                c.operations = Apply(c.operations, cp.removedOperations, cp.modifiedOperations.Concat(cp.addedOperations), o => o.index);
                c.LDAPServers = Apply(c.LDAPServers, cp.removedLDAPServers, cp.modifiedLDAPServers.Concat(cp.addedLDAPServers), s => s.index);
                Func<SUserAssignment, string> assignment = a => a.userId + "/" + a.roleId;
                c.userAssignments = Apply(c.userAssignments, cp.removedUserAssignments.Select(assignment), cp.addedUserAssignments, assignment);
                Func<SGroupPermission, string> permission = p => p.roleId + "/" + p.operationId + "/" + p.groupId;
                c.groupPermissions = Apply(c.groupPermissions, cp.removedPermissions.Select(permission), cp.addedPermissions, permission);
                if (cp.modifiedPwdPolicy.method == ModificationMethod.MM_OVERWRITE_DATA)
                    c.pwdPolicy = cp.modifiedPwdPolicy.data;
                if (cp.modifiedIPFilters.method == ModificationMethod.MM_OVERWRITE_DATA)
                    c.IPFilters = cp.modifiedIPFilters.data;
                if (cp.modifiedTrustedIPList.method == ModificationMethod.MM_OVERWRITE_DATA)
                    c.TrustedIPList = cp.modifiedTrustedIPList.data;
                if (cp.modifiedCloudPublicKey.method == ModificationMethod.MM_OVERWRITE_DATA)
                    c.cloudPublicKey = cp.modifiedCloudPublicKey.cloudPublicKey;
                c.systemIntegrityReactionMode = cp.systemIntegrityReactionMode;
                foreach (string user in cp.removedUsers)
                    _passwords.Remove(user);
                _config = c;
            }
        }

        private static T[] Apply<T>(T[] items, IEnumerable<string> removed, IEnumerable<T> put, Func<T, string> key)
        {
            var result = items.Where(i => !removed.Contains(key(i))).ToList();
            foreach (T item in put)
            {
                result.RemoveAll(i => key(i) == key(item));
                result.Add(item);
            }
            return result.ToArray();
        }

        public void SetPasswords(SUserPassword[] passwords)
        {
            SetPasswordsEx(passwords.Select(p => new SUserPasswordEx(p.userId, p.password, 0)).ToArray());
        }

        public SUserPasswordResult[] SetPasswordsEx(SUserPasswordEx[] passwords)
        {
            lock (this)
            {
                if (passwords.Any(p => !_config.users.Any(u => u.index == p.userId)))
                    throw new SetPasswordFailed { problem_description = "unknown user" };
                foreach (SUserPasswordEx p in passwords)
                    _passwords[p.userId] = p.password;
                return passwords.Select(p => new SUserPasswordResult(p.userId, 0)).ToArray();
            }
        }

        /// <summary>The current password counts as in use.</summary>
        public void CheckPassword(SUserPassword password)
        {
            string current;
            lock (this)
            {
                if (_passwords.TryGetValue(password.userId, out current) && current == password.password)
                    throw new PasswordWasInUse();
            }
        }

        public SRole GetRoleById(string index)
        {
            lock (this)
                return Idl.Fill(_config.roles.FirstOrDefault(r => r.index == index));
        }

        public byte[] PreAuthenticate(string login)
        {
            byte[] challenge = new byte[16];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(challenge);
            lock (this)
                _challenges[Convert.ToBase64String(challenge)] = login;
            return challenge;
        }

        public byte[] Authenticate(byte[] response, byte[] challenge, bool insecureToken)
        {
            lock (this)
            {
                string login, password;
                string key = Convert.ToBase64String(challenge);
                if (!_challenges.TryGetValue(key, out login))
                    throw new AuthFailed();
                _challenges.Remove(key);
                SUser user = _config.users.FirstOrDefault(u => u.enabled && string.Equals(u.login, login, StringComparison.OrdinalIgnoreCase));
                if (user.index == null || !_passwords.TryGetValue(user.index, out password))
                    throw new AuthFailed();
                byte[] expected;
                using (var sha = SHA256.Create())
                    expected = sha.ComputeHash(challenge.Concat(Encoding.UTF8.GetBytes(password)).ToArray());
                if (!expected.SequenceEqual(response))
                    throw new AuthFailed();
                string token = Guid.NewGuid().ToString();
                _sessions.Add(token);
                return Encoding.UTF8.GetBytes(token);
            }
        }

        /// <summary>A session lives from its sign-in until it is closed; an unknown one is refused.</summary>
        public void RenewSession(string sessionToken)
        {
            lock (this)
            {
                if (!_sessions.Contains(sessionToken))
                    throw new OBJECT_NOT_EXIST(0, CompletionStatus.Completed_No);
            }
        }

        public void CloseSession(string sessionToken)
        {
            lock (this)
                _sessions.Remove(sessionToken);
        }

        public byte[] AuthenticateEx(byte[] response, byte[] challenge, bool insecureToken, out long passwordTimeLeft, out bool isPwdExpired) { throw Unserved(); }

        public SRole[] GetRoles(string sinceIndex, int maxCount, out string nextIndex) { throw Unserved(); }
        public SUsersConfig GetUsers(string[] rolesIndexes, string sinceIndex, int maxCount, out string nextIndex) { throw Unserved(); }
        public SLDAPServer[] GetLDAPServers(string sinceIndex, int maxCount, out string nextIndex) { throw Unserved(); }
        public SPoliciesConfig GetPolicies() { throw Unserved(); }
        public SCloudConfig GetCloudConfig() { throw Unserved(); }
        public byte[] AuthenticateWithPublicKey(string jwtToken) { throw Unserved(); }
        public SEnableGoogleAuthResult[] EnableGoogleAuth(SEnableGoogleAuth[] usersAuth) { throw Unserved(); }
        public SDisableGoogleAuthResult[] DisableGoogleAuth(SDisableGoogleAuth[] usersAuth) { throw Unserved(); }
        public SGetTFAInfoResult GetTFAInfo(string login) { throw Unserved(); }
        public void AuthenticateBySecondFactorGoogleAuth(string login, int verificationCode) { throw Unserved(); }
        public void CheckLogin(string login, bool caseSensitive) { throw Unserved(); }
        public SLDAPServer GetLDAPServerById(string index) { throw Unserved(); }
        public bool IsUserLoggedIn(string login) { throw Unserved(); }
        public void SetCloudPublicKey(string publicKey) { throw Unserved(); }
    }
}
