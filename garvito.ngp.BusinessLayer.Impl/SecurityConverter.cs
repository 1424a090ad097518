/*
 * Translates security settings between the security manager's CORBA structures and the business
 * layer's types, in both directions. The toBL overloads turn each SECM array into the matching BL
 * array, and toBL(SConfig) combines them into one SecurityConfig. The toCorba overloads do the
 * reverse, and toCorba(SecurityConfigPacket) assembles an SConfigPacket of removed, modified and
 * added items. IDs travel as strings on the CORBA side: toBL parses them with new Guid(string),
 * which throws FormatException on malformed text, and toCorba writes Guid.ToString, the
 * 36-character hyphenated form. Every toCorba overload turns a null array into an empty result,
 * while the toBL overloads enumerate their input directly, so a null array throws there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BL = garvito.ngp.BusinessLayer;
using SECM = garvito.ru.InfraServer.SecurityManager;

namespace garvito.ngp.BusinessLayer.Impl
{
    //------------------------------------------------------------------------------
    //
    //     CORBA Converter
    //
    //------------------------------------------------------------------------------
    internal class SecurityConverter
    {
        //==========================================================================
        //
        //    Business structures from IDL defenition
        //
        //==========================================================================

        public static BL.RoleInfo[] toBL(SECM.SRole[] roles)
        {
            var roresult = new List<BL.RoleInfo>();
            
            foreach (var r in roles)
            {
                var m = r;
                var ls = new List<BL.Limit>();
                // Each limit is copied by name and value into a new BL.Limit, keeping the incoming
                // order.
                foreach (var l in m.restrictions.limits)
                    ls.Add(new BL.Limit { Name = l.name, Value = l.value });
                var res = new BL.Restrictions { Limits = ls.ToArray() };
                // Both the role index and the timezone must parse as GUIDs, or the whole
                // conversion throws.
                roresult.Add(new BL.RoleInfo(new Guid(m.index), m.name, new Guid(m.timezone),
                    m.supervisor, m.supervisorExport, res));
            }

            return roresult.ToArray();
        }

        public static BL.OperationInfo[] toBL(SECM.SOperation[] operations)
        {
            var oresult = new List<BL.OperationInfo>();

            foreach (var o in operations)
            {
                var m = o;
                // Only the index and the name are carried over.
                oresult.Add(new BL.OperationInfo(new Guid(m.index), m.name));
            }
            
            return oresult.ToArray();
        }

        public static BL.UserInfo[] toBL(SECM.SUser[] users)
        {
            var uresult = new List<BL.UserInfo>();

            foreach (var u in users)
            {
                var m = u;
                // An enabled user keeps its lockedTill value and a disabled one gets
                // Int32.MaxValue, 2147483647; UserInfo receives no separate enabled flag from this
                // call, so this value is the only place the disabled state appears.
                long locked_till = m.enabled ? m.lockedTill : Int32.MaxValue;
                // Extra fields are matched by exact name, and toCorba(UserInfo[]) writes back the
                // same three names. Two entries with the same name make SingleOrDefault throw
                // InvalidOperationException. Only the web and mobile counts of the connection
                // policy are carried.
                uresult.Add(new BL.UserInfo(new Guid(m.index),
                                            m.login,
                                            m.email,
                                            m.comment,
                                            m.dateCreated,
                                            new Guid(m.ldapServerId),
                                            m.ldapLogin,
                                            m.ldapDomainName,
                                            locked_till,
                                            m.extraFields.SingleOrDefault(value => value.fieldName == "SocialId").fieldValue,
                                            m.extraFields.SingleOrDefault(value => value.fieldName == "CompanyId").fieldValue,
                                            m.extraFields.SingleOrDefault(value => value.fieldName == "IpAddress").fieldValue,
                                            new BL.ConnectionPolicy(m.connectionPolicy.webCount, m.connectionPolicy.mobileCount)
                    ));
            }
            
            return uresult.ToArray();
        }

        public static BL.UserAssignment[] toBL(SECM.SUserAssignment[] assigments)
        {
            var aresult = new List<BL.UserAssignment>();

            foreach (SECM.SUserAssignment a in assigments)
            {
                // Each assignment becomes a pair of user GUID and role GUID, in input order.
                aresult.Add(new BL.UserAssignment(new Guid(a.userId), new Guid(a.roleId)));
            }
            
            return aresult.ToArray();
        }
        public static BL.LDAPServer[] toBL(SECM.SLDAPServer[] ldapServers)
        {
            var result = new List<BL.LDAPServer>();
            foreach (var server in ldapServers)
            {
                var roleGuid = Guid.Empty;
                // The null-conditional makes a null list compare as false, so a null or empty list
                // gives Guid.Empty; when there are several roles only the first is kept.
                if (server.rolesAssignmentsForNewUsers?.Length > 0)
                {
                    roleGuid = new Guid(server.rolesAssignmentsForNewUsers[0]);
                }
                result.Add(new BL.LDAPServer(new Guid(server.index), server.serverName, server.friendlyName, server.port, server.baseDn, server.login, server.pwd,
                                     server.useSSL, server.searchFilter, server.loginAttribute, server.dnAttribute, roleGuid));
            }
            return result.ToArray();
        }
        public static BL.PasswordPolicy[] toBL(SECM.PasswordPolicy[] policies)
        {
            var policyInfos = new List<BL.PasswordPolicy>();
            foreach (SECM.PasswordPolicy pp in policies)
            {
                // Values are passed by position, so their order must match the BL.PasswordPolicy
                // constructor.
                policyInfos.Add(new BL.PasswordPolicy(new Guid(pp.guid), pp.policyName,
                        pp.minimumPasswordLength, pp.maximumPasswordAgeDays, pp.passwordHistoryCount,
                        pp.maximumFailedLogonAttempts, pp.accountLockoutDurationMinutes, pp.passwordMustMeetComplexityRequirements, pp.forbidMultipleUserSessions));
            }
            return policyInfos.ToArray();
        }
        public static BL.IPFilter[] toBL(SECM.IPFilter[] filters)
        {
            var filterInfos = new List<BL.IPFilter>();
            foreach (SECM.IPFilter filter in filters)
            {
                // The address and prefix pass through unchanged; only the ID is parsed.
                filterInfos.Add(new BL.IPFilter(new Guid(filter.guid), filter.ipAddress, filter.prefix));
            }
            return filterInfos.ToArray();
        }
        public static BL.SecurityConfig toBL(SECM.SConfig config)
        {
            // Each section goes through the toBL overload chosen by its array type, and the
            // argument order must match the SecurityConfig constructor.
            return new BL.SecurityConfig(toBL(config.operations), 
                                        toBL(config.roles), 
                                        toBL(config.users), 
                                        toBL(config.userAssignments), 
                                        toBL(config.LDAPServers), 
                                        toBL(config.pwdPolicy), 
                                        toBL(config.IPFilters), 
                                        toBL(config.TrustedIPList), 
                                        config.systemIntegrityReactionMode);
        }

        //==========================================================================
        //
        //    CORBA structures from IDL defenition
        //
        //==========================================================================

        public static SECM.SRole[] toCorba(BL.RoleInfo[] roles)
        {
            var roresult = new List<SECM.SRole>();

            // A null array gives an empty result instead of throwing.
            if (roles == null)
                return roresult.ToArray(); 

            foreach (BL.RoleInfo r in roles)
            {
                var m = r;

                var limits = new List<SECM.SLimit>();
                // A null limits array becomes an SRestrictions with no limits.
                if (m.Restrictions.Limits != null)
                    foreach (var l in m.Restrictions.Limits)
                        limits.Add(new SECM.SLimit { name = l.Name, value = l.Value });
                var res = new SECM.SRestrictions(limits.ToArray());

                // The third and fifth arguments are sent as empty strings, and Timezone,
                // Supervisor and SupervisorExport are sent as their ToString text.
                roresult.Add(new SECM.SRole(m.Id.ToString(), m.Name, string.Empty, m.Timezone.ToString(), 
                    string.Empty, m.Supervisor.ToString(), m.SupervisorExport.ToString(), res));
            }

            return roresult.ToArray();
        }

        public static SECM.SOperation[] toCorba(BL.OperationInfo[] operations)
        {
            var oresult = new List<SECM.SOperation>();

            if (operations == null)
                return oresult.ToArray();

            foreach (var o in operations)
            {
                // Only ID and name come from the operation; the third argument is always an empty
                // string.
                oresult.Add(new SECM.SOperation(o.Id.ToString(), o.Name, string.Empty));
            }

            return oresult.ToArray();
        }

        public static SECM.SUser[] toCorba(BL.UserInfo[] users)
        {
            var uresult = new List<SECM.SUser>();

            if (users == null)
                return uresult.ToArray();

            foreach (BL.UserInfo u in users)
            {
                var m = u;
                // Filled with the same two counts that toBL(SUser[]) reads back.
                var connectionPolicy = new SECM.SConnectionPolicy();
                connectionPolicy.webCount = m.ConPolicy.webCount;
                connectionPolicy.mobileCount = m.ConPolicy.mobileCount;

                // All three extra fields are always sent, even when their values are null, under
                // the names that toBL looks up.
                var fields = new List<SECM.SExtraField>();
                fields.Add(new SECM.SExtraField("SocialId", m.SocialId));
                fields.Add(new SECM.SExtraField("CompanyId", m.CompanyId));
                fields.Add(new SECM.SExtraField("IpAddress", m.IpAddress));

                // Name fills both the second and the third arguments, and a null LDAP login or
                // domain is sent as an empty string.
                uresult.Add(new SECM.SUser(m.Id.ToString(), m.Name, m.Name, m.Comment, string.Empty, m.Email,
                    m.DateCreated, string.Empty, true, m.LDAPServerId.ToString(), m.LDAPLogin??string.Empty, m.LDAPDomainName??string.Empty,
                    connectionPolicy, string.Empty, m.LockedTill, fields.ToArray()));
            }

            return uresult.ToArray();
        }

        public static SECM.SUserAssignment[] toCorba(BL.UserAssignment[] assigments)
        {
            var aresult = new List<SECM.SUserAssignment>();

            if (assigments == null)
                return aresult.ToArray();

            foreach (BL.UserAssignment a in assigments)
            {
                aresult.Add(new SECM.SUserAssignment(a.UserId.ToString(), a.RoleId.ToString()));
            }

            return aresult.ToArray();
        }

        /// <summary>
        /// Converts each GUID to its string form in order; a null array gives an empty one.
        /// </summary>
        public static string[] toCorba(Guid[] guidList)
        {
            if (guidList == null)
                return new string[0];
            List<string> strs = new List<string>();
            foreach (Guid g in guidList)
            {
                strs.Add(g.ToString());
            }
            return strs.ToArray();
        }
        

        public static SECM.SLDAPServer[] toCorba(BL.LDAPServer[] ldapServers)
        {
            var result = new List<SECM.SLDAPServer>();

            if (ldapServers == null)
                return result.ToArray();

            foreach (var server in ldapServers)
            {
                var guids = new List<string>();
                // Guid.Empty gives an empty role list and any other value a one-element list, the
                // counterpart of toBL keeping only the first entry.
                if (server.roleAssignmentForNewUsers != Guid.Empty)
                {
                    guids.Add(server.roleAssignmentForNewUsers.ToString());
                }
                // The search mode is always AUTOMATIC and the last argument an empty string,
                // whatever the BL server holds.
                result.Add(new SECM.SLDAPServer(server.id.ToString(), server.ServerName, server.FriendlyName, server.Port, server.BaseDn, server.Login, server.Pwd,
                                            server.UseSSL, server.SearchFilter, server.LoginAttribute, server.DnAttribute, guids.ToArray(),
                                            SECM.ELDAPSearchMode.AUTOMATIC, ""));
            }
            return result.ToArray();
        }

        public static SECM.PasswordPoliciesModification toCorba(BL.PasswordPolicy[] policies)
        {
            var corbaPolicies = new List<SECM.PasswordPolicy>();

            // A null array still produces a REPLACE modification, only with no policies.
            if (policies != null)
            {
                foreach (BL.PasswordPolicy pp in policies)
                {
                    // A null policy name is sent as an empty string.
                    corbaPolicies.Add(new SECM.PasswordPolicy(pp.PolicyName ?? "", pp.Id.ToString(),
                            pp.MinimumPasswordLength, pp.MaximumPasswordAgeDays, pp.PasswordHistoryCount,
                            pp.MaximumFailedLogonAttempts, pp.AccountLockoutDurationMinutes, pp.PasswordMustMeetComplexityRequirements, pp.ForbidMultipleUserSessions));
                }
            }

            // The converted list is wrapped whole in a single REPLACE modification.
            return new SECM.PasswordPoliciesModification(SECM.ModificationMethod.REPLACE, corbaPolicies.ToArray());
        }
        public static SECM.IPFiltersModification toCorba(BL.IPFilter[] filters)
        {
            var corbaFilters = new List<SECM.IPFilter>();
            if (filters != null)
            {
                foreach (BL.IPFilter filter in filters)
                {
                    corbaFilters.Add(new SECM.IPFilter(filter.Id.ToString(), filter.ipAddress, filter.prefix));
                }
            }
            // Same shape as the password policies: one REPLACE with all converted filters, empty
            // when the input is null.
            return new SECM.IPFiltersModification(SECM.ModificationMethod.REPLACE, corbaFilters.ToArray());
        }

        /// <summary>
        /// Every argument is positional and several share a type, so a swap between two of them
        /// would still compile; each must stay in the slot the SConfigPacket constructor expects.
        /// </summary>
        public static SECM.SConfigPacket toCorba(BL.SecurityConfigPacket p)
        {
            // Group and group-permission sections are sent as empty arrays, cloud synchronization
            // data as an empty string, and the cloud public key as an ADD modification with an
            // empty string, so only user, role, operation, assignment, LDAP, policy and filter
            // data comes from the packet.
            return new SECM.SConfigPacket(
                    toCorba(p.RemovedUsers),
                    toCorba(p.RemovedRoles),
                    toCorba(p.RemovedLDAPServers),
                    toCorba(p.RemovedOperations),
                    toCorba(p.RemovedUserAssignments),
                    new SECM.SGroupPermission[0],
                    toCorba(p.ModifiedRoles),
                    toCorba(p.ModifiedUsers),
                    new SECM.SGroup[0],
                    toCorba(p.ModifiedOperations),
                    toCorba(p.ModifiedLDAPServers),
                    toCorba(p.AddedRoles),
                    toCorba(p.AddedUsers),
                    new SECM.SGroup[0],
                    toCorba(p.AddedOperations),
                    toCorba(p.AddedUserAssignments),
                    new SECM.SGroupPermission[0],
                    toCorba(p.AddedLDAPServers),
                    new SECM.CloudSynchronizationData(string.Empty),
                    toCorba(p.PwdPolicy),
                    toCorba(p.IPFilters),
                    toCorba(p.TrustedIPList),
                    p.SystemIntegrityReactionMode,
                    new SECM.CloudPublicKeyModification(SECM.ModificationMethod.ADD, ""));
        }
    }
}
