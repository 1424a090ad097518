/*
 * Provides security operations by combining remote objects with native calls into MMClient.dll.
 * The remote objects are the security manager and a shared configuration repository, each resolved
 * through the admin helper and wrapped in Robust. Security settings and password changes go to the
 * security manager. Global role permissions live in the security service's meta-config part of the
 * shared repository: GetSecurityManagerMetaConfig reads the part, creating it if it is absent,
 * ConvertToGlobalPermissionses groups it per role, and the update methods write it back as a
 * change set through TryToCommitChanges. Authentication goes through the native library and maps
 * its result codes to AuthenticationException codes or a UserSession.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ConfiguratorInterface;
using GuiClient;
using Drarerex.Ngp.TimeManagement;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer.SecurityManager;
using garvito.ru.InfraServer.SecurityManager.SearchTypes;

using garvito.ru.InfraServer.SecurityManager.SearchTypes.generic;
using garvito.ru.InfraServer._New;
using SConfigPacket = garvito.ru.InfraServer._New.SConfigPacket;
using ConfigRepository = garvito.ru.InfraServer._New.ConfigRepository;
using garvito.ru.InfraServer.SecurityManager.SearchTypes.user;
using ConfigRepository_package = garvito.ru.InfraServer._New.ConfigRepository_package;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class SecurityInfoProvider : ISecurityInfoProvider
    {
        /// <summary>
        /// Parsed into a COS name to locate the config part, and also stored as the facility string
        /// on every SPermission this class writes.
        /// </summary>
        private const string SecurityServiceName = "security/SecurityManager.0";

        private const string MMClient_dll = "MMClient.dll";
        /// <summary>
        /// TryToCommitChanges makes at most this many attempts; between them it sleeps a random 1
        /// to 1999 ms, since Random.Next excludes its upper bound.
        /// </summary>
        const int MAX_ATTEMPTS = 10;
        const int MIN_WAIT_TIME = 1;
        const int MAX_WAIT_TIME = 2000;

        /// <summary>
        /// Sequential struct holding one pointer, so that a native function returning a char* can
        /// be marshalled as a struct return. AsString reads the pointer as a null-terminated ANSI
        /// string.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct StringWrapper
        {
            private IntPtr s;

            public string AsString
            {
                get { return Marshal.PtrToStringAnsi(s); }
            }
        }

        /// <summary>
        /// The numeric values must match the native result codes: Ok=0, WrongCredentials=1,
        /// GeneralError=2, then PasswordExpired=4 through AlreadyLogged=7; 3 has no name.
        /// </summary>
        public enum AuthAccessCode
        {
            Ok,
            WrongCredentials,
            GeneralError,
            PasswordExpired = 4,
            UserLocked,
            IPBlocked,
            AlreadyLogged
        };
        /// <summary>
        /// The layout must match the native return struct: result code first, then the session
        /// handle.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct AuthenticateResultPlainC
        {
            public AuthAccessCode code;
            public IntPtr session;
        }
        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SecurityClient_GetSystemRoleId")]
        private static extern StringWrapper SecurityClient_GetSystemRoleId();
        /// <summary>
        /// Login and password are marshalled as UTF-16 wide strings, matching the _utf16 entry
        /// point.
        /// </summary>
        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SecurityClient_Authenticate_utf16")]
        private static extern AuthenticateResultPlainC SecurityClient_Authenticate_utf16(
            IntPtr root,
            [MarshalAs(UnmanagedType.LPWStr)] string login,
            [MarshalAs(UnmanagedType.LPWStr)] string password);
        /// <summary>
        /// The timezone id uses default string marshalling, and the bool return uses the default
        /// 4-byte BOOL marshalling.
        /// </summary>
        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SecurityClient_IsInTimezone")]
        private static extern bool SecurityClient_IsInTimezone(IntPtr root, string tzId);
                
        /// <summary>
        /// Guid.Empty marks "not fetched yet". The first call parses the native string into a Guid,
        /// and later calls return the cached value. new Guid throws if the native string is not in
        /// a GUID format.
        /// </summary>
        private static Guid _systemRoleId = Guid.Empty;
        public static Guid GetSystemRoleId()
        {
            if (_systemRoleId == Guid.Empty)
                _systemRoleId = new Guid(SecurityClient_GetSystemRoleId().AsString);
            return _systemRoleId;
        }

        public const string GlobalPermissionFacility = "security/SecurityManager.0";

        /// <summary>
        /// _sharedRepo and _securityManager wrap factory lambdas that resolve the remote objects by
        /// name through the admin helper. Every remote call goes through their ExecuteMethod with a
        /// success action and an error callback.
        /// </summary>
        private ConfiguratorInterface.IAdminClientHelper _adminHelper;
        private Robust<ConfigRepository> _sharedRepo;
        private Robust<ISecurityManager> _securityManager;
        private ICorbaRoot _corbaRoot;
        /// <summary>
        /// Set only by the Root-taking constructor; otherwise it stays null when it is handed to
        /// UserSession.
        /// </summary>
        private Root _parent;

        /// <summary>
        /// Chains to the other constructor with the parent's CorbaRoot, then keeps the parent for
        /// sessions created by Authenticate.
        /// </summary>
        public SecurityInfoProvider(IAdminClientHelper adminHelper, Root parent)
            : this(adminHelper, parent.CorbaRoot)
        {
            _parent = parent;
        }
        public SecurityInfoProvider(IAdminClientHelper adminHelper, ICorbaRoot root)
        {
            this._adminHelper = adminHelper;
            this._corbaRoot = root;
            _sharedRepo = new Robust<ConfigRepository>(() => (_adminHelper.ResolveObject("SharedDatabaseManagement/Manager") as SharedDatabaseManager).GetSharedRepository());
            _securityManager = new Robust<ISecurityManager>(() => _adminHelper.ResolveObject("SecurityManager/Server") as ISecurityManager);
        }

        /// <summary>
        /// populated is captured by the lambda so that the config fetched inside ExecuteMethod is
        /// visible here. The error callback wraps any failure in ApplicationException.
        /// </summary>
        public SecurityConfig LoadConfiguration()
        {
            SConfig populated = default(SConfig);

            _securityManager.ExecuteMethod(
                manager =>
                {
                    populated = manager.GetConfig();
                },
                e =>
                {
                    throw new ApplicationException("Can't load security manager config.", e);
                });

            return SecurityConverter.toBL(populated);
        }

        /// <summary>
        /// Reflects over the public instance fields of the packet's runtime type and casts each one
        /// to Array, so every such field must be array-typed or the cast throws. A packet whose
        /// arrays are all null or zero-length returns true; a single non-empty array returns false.
        /// </summary>
        public static bool IsEmptyUpdate(SecurityConfigPacket scp)
        {
            var fields = scp.GetType().GetFields();
            foreach (var fieldInfo in fields)
            {
                Array arr = (Array) fieldInfo.GetValue(scp);
                if ((arr != null) && (arr.Length > 0))
                    return false;
            }
            return true; 
        }

        public void UpdateConfig(SecurityConfigPacket scp)
        {
            // An empty packet returns before any remote call.
            if (IsEmptyUpdate(scp))
                return;
            _securityManager.ExecuteMethod(
                manager =>
                {
                    manager.SetConfig(SecurityConverter.toCorba(scp));
                },
                e =>
                {
                    throw new ApplicationException("Can't save security manager config.", e);
                });
          
        }

        public void SetPasswords(KeyValuePair<Guid, string>[] users2pass)
        {
            // Select is lazy; the array is built inside the action. Ids are sent in Guid's default
            // lowercase hyphenated form.
            var passwods = users2pass.Select(item => new SUserPassword(item.Key.ToString(), item.Value));
            _securityManager.ExecuteMethod(
                manager =>
                {
                    manager.SetPasswords(passwods.ToArray());
                },
                e =>
                {
                    throw new ApplicationException("Can't Set Passwords.", e);
                });
        }

        /// <summary>
        /// Returns one entry per status the server reports, keyed by the user id parsed back into a
        /// Guid. The status is cast numerically to SetPasswordError. A user id that appears twice
        /// in the reply makes Dictionary.Add throw.
        /// </summary>
        public Dictionary<Guid, SetPasswordError> SetPasswordsEx(User2PwdData[] users2pass)
        {
            var passwods = users2pass.Select(item => new SUserPasswordEx(item.UserId.ToString(), item.Password, item.ExpiresAt));
            var result = new Dictionary<Guid, SetPasswordError>();

            _securityManager.ExecuteMethod(
                manager =>
                {
                    var resultPasswords = manager.SetPasswordsEx(passwods.ToArray());

                    foreach (var pwd in resultPasswords)
                    {
                        result.Add(new Guid(pwd.userId), (SetPasswordError) pwd.status);
                    }
                },
                ex =>
                {
                    throw new ApplicationException("Can't Set Passwords Ex.", ex);
                });

            return result;
        }

        public SetPasswordError CheckPassword(User2PwdData users2pass)
        {
            var pwdData = new SUserPassword(users2pass.UserId.ToString(), users2pass.Password);
            // Stays at numeric 0 when CheckPassword returns normally. A PasswordWasInUse error
            // becomes WasInUse; any other error is wrapped and thrown.
            SetPasswordError ret = 0;
            _securityManager.ExecuteMethod(
                manager =>
                {
                    manager.CheckPassword(pwdData);
                },
                ex =>
                {
                    if ((ex is PasswordWasInUse))
                        ret = SetPasswordError.WasInUse;
                    else
                        throw new ApplicationException("Can't Set Passwords.", ex);
                });
            return ret;
        }

        /// <summary>
        /// Requests the Config and MetaConfig parts together. The error is captured instead of
        /// thrown so that XNotFound can lead to creating the part. Any other error is wrapped and
        /// thrown.
        /// </summary>
        private SConfigPacket GetSecurityManagerMetaConfig()
        {
            var packet = ConfigPacket.Empty();
            Exception exception = null;
            _sharedRepo.ExecuteMethod(
               repository =>
               {
                   packet = repository.GetConfigPart(ObjectName.Parse(SecurityServiceName).ToCosName(), (int)(RequiredFields.Config | RequiredFields.MetaConfig));
               },
               ex =>
               {
                   exception = ex;
               });
            if ((exception != null) && !(exception is ConfigRepository_package.XNotFound))
                throw new ApplicationException("Can't load security manager meta config.", exception);
            // Creation happens when the part is missing, or when the returned mask lacks the
            // MetaConfig bit (for example, only Config came back).
            if ((exception is ConfigRepository_package.XNotFound) || ((packet.Mask & (int) RequiredFields.MetaConfig) != (int)RequiredFields.MetaConfig))
            {
                bool isComplete = false;
                // Commits the packet as a created part, narrowed to MetaConfig only. The loop has
                // no attempt limit: XRetry repeats it, any other error throws, and isComplete
                // becomes true only after Commit returns. The packet returned is the one
                // committed.
                while (isComplete == false)
                {
                    packet.ServiceName = ObjectName.Parse(SecurityServiceName).ToCosName();
                    packet.Mask = (int)RequiredFields.MetaConfig;
                    _sharedRepo.ExecuteMethod(
                          repo =>
                          {
                              var cs = new SChangeSet(
                                  new[] { packet },
                                  new SConfigPacket[0],
                                  new SConfigPacket[0]);
                              repo.Commit(cs, "Created SecurityManager MetaConfig");
                              isComplete = true;
                          },
                          e =>
                          {
                              if ((e is ConfigRepository_package.XRetry))
                                  return;
                              throw new ApplicationException("Can't create default security manager meta config.", e);
                          });
                }
            }
            return packet;
        }

        /// <summary>
        /// For the system role only, appends the super-user operation and removes duplicate ids. If
        /// there are then more operations than restrictions, one empty restriction is added so the
        /// arrays stay parallel. Example: ops [A] with restrictions ["r"] become [A, S] with ["r",
        /// ""]. If S was already present, the counts stay equal and nothing is added.
        /// </summary>
        private GlobalRolePermissions AddSupperUserPermissionIfNeeded(GlobalRolePermissions gp)
        {
             if (gp.RoleId == GetSystemRoleId())
             {
                 var ids = gp.OperationsId.ToList();
                 ids.Add(SuperUserPermissionId);
                 gp.OperationsId = ids.Distinct().ToArray();
                 if (gp.OperationsId.Count() > gp.Restrictions.Count())
                 {
                     var newRestr = gp.Restrictions.ToList();
                     newRestr.Add(String.Empty);
                     gp.Restrictions = newRestr.ToArray();
                 }
             }
           return gp;
        }
        /// <summary>
        /// Groups ACL entries by their roleId string and builds per role parallel operation and
        /// restriction arrays in ACL order. Example: (R1,A,x), (R2,B,y), (R1,C,z) gives
        /// R1:[A,C]/[x,z] and R2:[B]/[y]. The query stays lazy until ToArray, and the
        /// GetSystemRoleId calls after the first hit its cache.
        /// </summary>
        private GlobalRolePermissions[] ConvertToGlobalPermissionses(SConfigPacket packet)
        {
            var accessControlList = packet.Meta.AccessControlList;
            var rolesPermissions = accessControlList.GroupBy(permission => permission.roleId);
            var globalRolePermissionses = rolesPermissions.Select(
                rolesPermissions1 => new GlobalRolePermissions(new Guid(rolesPermissions1.First().roleId),
                                                               rolesPermissions1.Select(p => new Guid(p.operationId)).ToArray(),
                                                               rolesPermissions1.Select(p => p.restrictions).ToArray()));

            // The system role is always present in the result, with empty arrays if the ACL has no
            // entry for it, so the super-user operation gets added to it below.
            if (!globalRolePermissionses.Any(g => g.RoleId == GetSystemRoleId()))
                globalRolePermissionses = globalRolePermissionses.Concat(new[] { new GlobalRolePermissions(GetSystemRoleId(), new Guid[0], new string[0]) });
            
            return globalRolePermissionses.Select(gp=> AddSupperUserPermissionIfNeeded(gp)).ToArray();
        }

        /// <summary>
        /// May create the meta-config part as a side effect, through GetSecurityManagerMetaConfig.
        /// </summary>
        public GlobalRolePermissions[] LoadGlobalPermissions()
        {
            var populated = GetSecurityManagerMetaConfig();
         
            return ConvertToGlobalPermissionses(populated);
        }

        public void UpdateGlobalPermissions(Guid RoleId, Guid[] OperationsId, string[] restrictions)
        {
            // Operations and restrictions must be parallel; a mismatch is logged and thrown before
            // any repository access.
            if (OperationsId.Count() != restrictions.Count())
            {
                Log.Error("Can't update global permissions, operations count {0} != restrictions count {1}",
                          OperationsId.Count(), restrictions.Count());
                throw new ApplicationException("Can't update global permissions, inconsistent data!");
            }
            // The delegate runs again on every commit attempt, so the ACL is rebuilt from fresh
            // repository state each time. GetSecurityManagerMetaConfig nests its own repository
            // call inside the outer ExecuteMethod.
            TryToCommitChanges("Roles global permissions updated", () =>
            {
                var cs = new SChangeSet(
                new SConfigPacket[0],
                new SConfigPacket[0],
                new SConfigPacket[0]);

                var populated = GetSecurityManagerMetaConfig();
                populated.Mask = (int)RequiredFields.MetaConfig;
                var currentData = ConvertToGlobalPermissionses(populated).ToList();
                var newAcl = new List<SPermission>();

                // An unknown role counts as a change, and its entries are placed ahead of all
                // existing roles.
                bool hasDifference = !(currentData.Exists(g => g.RoleId == RoleId));
                if (hasDifference)
                    newAcl.AddRange(OperationsId.Select((v, i) => new SPermission(RoleId.ToString(), v.ToString(), SecurityServiceName, restrictions[i])));

                foreach (var permission in currentData)
                {
                    if (permission.RoleId == RoleId) //if its change
                    {
                        // SequenceEqual is order-sensitive, so the same operations in a different
                        // order count as a change. The existing side already includes the
                        // super-user addition, so the stored ACL for the system role ends up with
                        // that operation too.
                        var isDifferent = !(permission.OperationsId.SequenceEqual(OperationsId) && permission.Restrictions.SequenceEqual(restrictions));
                    
                        if (isDifferent)
                        {
                            hasDifference = true;
                            newAcl.AddRange(OperationsId.Select((v,i) => new SPermission(RoleId.ToString(), v.ToString(), SecurityServiceName, restrictions[i])));
                        }
                        else
                            newAcl.AddRange(permission.OperationsId.Select((v, i) => new SPermission(permission.RoleId.ToString(), v.ToString(), SecurityServiceName, permission.Restrictions[i])));
                    }
                    else
                    {
                        newAcl.AddRange(permission.OperationsId.Select((v, i) => new SPermission(permission.RoleId.ToString(), v.ToString(), SecurityServiceName, permission.Restrictions[i])));
                    }
                }
                   

                // Returning the empty change set makes TryToCommitChanges finish without
                // committing.
                if (!hasDifference)
                {
                    Log.Debug("[UpdateGlobalPermissions]: Skip commit for roleId={0} because no changes found", RoleId);
                    return cs;
                }
                Log.Info("[UpdateGlobalPermissions]: roleId={0} operationsIdCount={1} restrictionsCount={2} permissionsCount={3}", RoleId, OperationsId.Count(), restrictions.Count(), currentData.Count());

                // Example: the existing R1:[A]/[""] and a request R1:[A,B]/["",""] differ, so the
                // ACL gets R1/A and R1/B, and other roles keep their entries in their original
                // order.
                populated.Meta.AccessControlList = newAcl.ToArray();
                cs.Modified = new[] { populated };
                return cs;
            });
        }


        public void UpdateGlobalPermissions(GlobalRolePermissions[] rolePermissions)
        {
            // Every entry must have parallel arrays, or nothing is sent.
            if (rolePermissions.Any(rp => rp.OperationsId.Count() != rp.Restrictions.Count()))
            {
                throw new ApplicationException("Can't update global permissions, inconsistent data!");
            }
            TryToCommitChanges("Roles global permissions updated", () =>
            {
                var cs = new SChangeSet(
                new SConfigPacket[0],
                new SConfigPacket[0],
                new SConfigPacket[0]);

                var populated = GetSecurityManagerMetaConfig();
                populated.Mask = (int)RequiredFields.MetaConfig;
                var currentData = ConvertToGlobalPermissionses(populated).ToList();
                int stepingOverCounter = 0;
                var newAcl = new List<SPermission>();

                // Requested roles come first, in request order. New roles are appended; existing
                // ones are replaced if changed or copied if not. Each matched role is removed from
                // currentData, so the later loop adds only roles that were not requested. A role
                // id repeated in the request is no longer found on its second occurrence and is
                // treated as new.
                foreach (var grp in rolePermissions)
                {
                    var existingRoleIndex = currentData.FindIndex(g => g.RoleId == grp.RoleId);
                    if (existingRoleIndex < 0)
                    {
                        newAcl.AddRange(grp.OperationsId.Select((v, i) => new SPermission(grp.RoleId.ToString(), v.ToString(), SecurityServiceName, grp.Restrictions[i])));
                        continue;
                    }
                    var isChanged = !(currentData[existingRoleIndex].OperationsId.SequenceEqual(grp.OperationsId)
                                      && currentData[existingRoleIndex].Restrictions.SequenceEqual(grp.Restrictions));

                    if(!isChanged)
                    {
                        stepingOverCounter++;
                        Log.Debug("[UpdateGlobalPermissions]: Skip commit for roleId={0} because no changes found", grp.RoleId);
                    }
                    var toAdd = isChanged ? grp : currentData[existingRoleIndex];
                    newAcl.AddRange(toAdd.OperationsId.Select((v, i) => new SPermission(toAdd.RoleId.ToString(), v.ToString(), SecurityServiceName, toAdd.Restrictions[i])));
                    currentData.RemoveAt(existingRoleIndex);
                }
                // Commit is skipped only when every requested role matched an existing one
                // unchanged. A request with any new role always commits, and an empty request (0
                // == 0) never does.
                if (stepingOverCounter == rolePermissions.Count())
                    return cs;

                foreach (var permission in currentData) 
                    newAcl.AddRange(permission.OperationsId.Select((v, i) => new SPermission(permission.RoleId.ToString(), v.ToString(), SecurityServiceName, permission.Restrictions[i])));

                Log.Info("[UpdateGlobalPermissions]: rolePermissionsCount={0}", rolePermissions.Count());

                populated.Meta.AccessControlList = newAcl.ToArray();
                cs.Modified = new[] { populated };
                return cs;
            });
        }

        public IUserSession Authenticate(string login, string password)
        {
            // Error codes throw in this order. Ok, PasswordExpired and any unnamed code go on to
            // create a session.
            var res = SecurityClient_Authenticate_utf16(_corbaRoot.Handle, login, password);
            if (res.code == AuthAccessCode.GeneralError)
                throw new AuthenticationException(AuthenticationException.ErrorCode.ESecurityViolation);

            if (res.code == AuthAccessCode.WrongCredentials)
                throw new AuthenticationException(AuthenticationException.ErrorCode.EWrongUserOrPassword);

            if (res.code == AuthAccessCode.UserLocked)
                throw new AuthenticationException(AuthenticationException.ErrorCode.EUserLocked);

            if (res.code == AuthAccessCode.IPBlocked)
                throw new AuthenticationException(AuthenticationException.ErrorCode.EIPBlocked);

            if (res.code == AuthAccessCode.AlreadyLogged)
                throw new AuthenticationException(AuthenticationException.ErrorCode.EUserAlreadyLogged);

            var userSession = new UserSession(_securityManager, res.session, login, _parent);

            // An expired password still yields a session, flagged so that the caller sees a lock
            // and a required password change.
            if (res.code == AuthAccessCode.PasswordExpired)
            {
                userSession.Flags = AdditionalAuthFlags.UserLocked | AdditionalAuthFlags.PasswordMustBeChanged;
                Log.Warn("Authenticate for {0} has fauled with EPasswordExpired error", login);
            }

            // Runs after session creation, so a user outside the allowed timezone gets an
            // exception instead of the session.
            if (!userSession.IsAllowedTimezone)
                throw new AuthenticationException( AuthenticationException.ErrorCode.EUserOutOfAllowedTimeZone);

            return userSession;
        }
    
        /// <summary>
        /// Uses the same native check as Authenticate but creates no session. PasswordExpired is an
        /// error here. Any code not tested below, Ok included, returns normally.
        /// </summary>
        public void VerifyCurrentUserPassword(string login, string password)
        {
            var res = SecurityClient_Authenticate_utf16(_corbaRoot.Handle, login, password);
            if (res.code == AuthAccessCode.GeneralError)
                throw new AuthenticationException(AuthenticationException.ErrorCode.ESecurityViolation);

            if (res.code == AuthAccessCode.WrongCredentials)
                throw new AuthenticationException(AuthenticationException.ErrorCode.EWrongUserOrPassword);

            if (res.code == AuthAccessCode.UserLocked)
                throw new AuthenticationException(AuthenticationException.ErrorCode.EUserLocked);

            if (res.code == AuthAccessCode.IPBlocked)
                throw new AuthenticationException(AuthenticationException.ErrorCode.EIPBlocked);

            if (res.code == AuthAccessCode.PasswordExpired)
            {
                throw new AuthenticationException(AuthenticationException.ErrorCode.EPasswordExpired);
            }
		}

		private delegate SChangeSet ChangeSetDelegate();
        /// <summary>
        /// Each attempt calls csd for a fresh change set and commits it only if it has created,
        /// modified or removed packets. An empty set still counts as success. XCurrentStateChanged
        /// leads to a random sleep and another attempt; any other error throws at once. After
        /// MAX_ATTEMPTS failures it throws.
        /// </summary>
        private void TryToCommitChanges(string comment, ChangeSetDelegate csd)
        {
            var success = false;
            for (var i = 0; i < MAX_ATTEMPTS; i++)
            {
                _sharedRepo.ExecuteMethod(
                    repo =>
                    {
                        var cs = csd();
                        if ((cs.Created.Length > 0) || (cs.Modified.Length > 0) || (cs.Removed.Length > 0))
                        {
                            repo.Commit(cs, comment);
                        }
                        success = true;
                    },
                    e =>
                    {
                        if ((e is ConfigRepository_package.XCurrentStateChanged))
                            return;
                        throw new ApplicationException(string.Format("Commit '{0}' failed", comment), e);
                    });
                if (success)
                    break;
                var rnd = new Random();
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(rnd.Next(MIN_WAIT_TIME, MAX_WAIT_TIME)));
            }
            if (!success)
                throw new ApplicationException(string.Format("Commit '{0}' failed", comment));
        }

        // ReSharper disable once InconsistentNaming
        private static readonly Guid SuperUserPermissionId = new Guid("DA354BBF-7BA7-4A9E-B8EE-99F5F7364574");

        /// <summary>
        /// Passes the GUID in its default string form to the native check, together with the CORBA
        /// root handle.
        /// </summary>
        public bool IsInTimezone(Guid tzId)
        {
            return SecurityClient_IsInTimezone(_corbaRoot.Handle, tzId.ToString());
        }
    }
}
