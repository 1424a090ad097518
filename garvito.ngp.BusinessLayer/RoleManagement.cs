/*
 * Plain data structs for security management: roles, operations, users and their role assignments,
 * per-user connection limits, LDAP server settings and password policies. All are structs with
 * public fields, so they are copied on assignment, and a change to a copy leaves the original as
 * it was. Their constructors only copy arguments, except RoleInfo, which turns supervisor strings
 * into Guids, and ConnectionPolicy, which supplies default limits.
 */
using System;
using Drarerex.Security.BLL;
using System.Security.Cryptography;
using garvito.ngp.BusinessLayer;

namespace garvito.ngp.BusinessLayer
{
    public struct RoleInfo
    {
        public Guid Id;
        public String Name;
        public Guid Timezone;
        public Guid Supervisor;
        public Guid SupervisorExport;
        public Restrictions Restrictions;

        public RoleInfo(Guid _id, String _name, Guid _timezone, String _supervisor, String _supervisorExport, Restrictions _restrictions)
        {
            Id = _id;
            Name = _name;
            Timezone = _timezone;
            // Null or empty strings become Guid.Empty; any other text must parse as a Guid, or new
            // Guid throws FormatException.
            Supervisor = String.IsNullOrEmpty(_supervisor) ? Guid.Empty : new Guid(_supervisor);
            SupervisorExport = String.IsNullOrEmpty(_supervisorExport) ? Guid.Empty : new Guid(_supervisorExport);
            Restrictions = _restrictions;
        }
    }

    public struct OperationInfo
    {
        public Guid Id;
        public String Name;
        public OperationInfo(Guid _id, String _name)
        {
            Id = _id;
            Name = _name;
        }
    }

    public struct ConnectionPolicy
    {
        public int webCount;
        public int mobileCount;

        /// <summary>
        /// Omitted counts default to int.MaxValue, so new ConnectionPolicy(5) gives webCount 5 and
        /// mobileCount int.MaxValue. A bare new ConnectionPolicy() gives the zero value instead,
        /// because parameterless new on a struct does not select this constructor.
        /// </summary>
        public ConnectionPolicy(int wc = int.MaxValue, int mc = int.MaxValue)
        {
            webCount = wc;
            mobileCount = mc;
        }
    }

    public struct UserInfo
    {
        public Guid Id;
        public String Name;
        public String Email;
        public String Comment;
        public String DateCreated;
        public Guid LDAPServerId;
        public String LDAPLogin;
        public String LDAPDomainName;
        public Int64 LockedTill;
        public String SocialId;
        public String CompanyId;
        public String IpAddress;
        public ConnectionPolicy ConPolicy;

        public UserInfo(Guid _id, String _name, String _email, String _comment, String _dateCreated,
            Guid _ldapServerId, String _ldapLogin, String _ldapDomainName, Int64 _lockedTill, String _socialId,
            String _companyId, String _ipAddress, ConnectionPolicy _cp = new ConnectionPolicy())
        {
            Id = _id;
            Name = _name;
            Email = _email;
            Comment = _comment;
            DateCreated = _dateCreated;
            LDAPServerId = _ldapServerId;
            LDAPLogin = _ldapLogin;
            LDAPDomainName = _ldapDomainName;
            ConPolicy = _cp;
            LockedTill = _lockedTill;
            SocialId = _socialId;
            CompanyId = _companyId;
            IpAddress = _ipAddress;
        }
    }

    /// <summary>
    /// Links one user id to one role id, so a user with several roles needs one instance per role.
    /// </summary>
    public struct UserAssignment
    {
        public Guid UserId;
        public Guid RoleId;

        public UserAssignment(Guid _userId, Guid _roleId)
        {
            UserId = _userId;
            RoleId = _roleId;
        }
    }

    public struct LDAPServer
    {
        /// <summary>
        /// Filled from the constructor's last argument, although it is declared first.
        /// </summary>
        public Guid roleAssignmentForNewUsers;

        public Guid id;
        public String ServerName;
        public String FriendlyName;
        public Int32 Port;
        public String BaseDn;
        public String Login;
        public String Pwd;
        public Boolean UseSSL;
        public String SearchFilter;
        public String LoginAttribute;
        public String DnAttribute;

        /// <summary>
        /// Arguments are copied straight into the fields, with the trailing Guid going to
        /// roleAssignmentForNewUsers. Nothing is checked, so Port and the strings are stored as
        /// given.
        /// </summary>
        public LDAPServer(Guid id_, String serverName_, String friendlyName_, Int32 port_, String baseDn_, String login_, String pwd_, Boolean useSSL_, String searchFilter_, String loginAttribute_, String dnAttribute_, Guid roleAssignmentFroNewUsers_)
        {
            id = id_;
            ServerName = serverName_;
            FriendlyName = friendlyName_;
            Port = port_;
            BaseDn = baseDn_;
            Login = login_;
            Pwd = pwd_;
            UseSSL = useSSL_;
            SearchFilter = searchFilter_;
            LoginAttribute = loginAttribute_;
            DnAttribute = dnAttribute_;
            roleAssignmentForNewUsers = roleAssignmentFroNewUsers_;
        }
    }

    public struct PasswordPolicy
    {
        public Guid Id;
        public string PolicyName;
        public Int32 MinimumPasswordLength;
        public Int32 MaximumPasswordAgeDays;
        public Int32 PasswordHistoryCount;
        public Int32 MaximumFailedLogonAttempts;
        public Int32 AccountLockoutDurationMinutes;
        public Int32 PasswordMustMeetComplexityRequirements;
        public bool ForbidMultipleUserSessions;

        /// <summary>
        /// Copies each setting unchanged and enforces no range, so a negative
        /// MinimumPasswordLength, for example, is stored as is.
        /// </summary>
        public PasswordPolicy(Guid _Id, string _Name, Int32 _MinimumPasswordLength, Int32 _MaximumPasswordAgeDays, Int32 _PasswordHistoryCount,
            Int32 _MaximumFailedLogonAttempts, Int32 _AccountLockoutDurationMinutes, Int32 _PasswordMustMeetComplexityRequirements, bool _ForbidMultipleUserSessions)
            {
                this.Id = _Id;
                PolicyName = _Name;
                MinimumPasswordLength = _MinimumPasswordLength;
                MaximumPasswordAgeDays = _MaximumPasswordAgeDays;
                PasswordHistoryCount = _PasswordHistoryCount;
                MaximumFailedLogonAttempts = _MaximumFailedLogonAttempts;
                AccountLockoutDurationMinutes = _AccountLockoutDurationMinutes;
                PasswordMustMeetComplexityRequirements = _PasswordMustMeetComplexityRequirements;
                ForbidMultipleUserSessions = _ForbidMultipleUserSessions;
            }
    }
}
