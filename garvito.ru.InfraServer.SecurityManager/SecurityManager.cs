/*
 * Maps CORBA IDL structs and constants of the garvito.ru/InfraServer/SecurityManager module onto
 * .NET types that IIOP.NET can marshal, each tied to its IDL type by a repository ID. SConfig is
 * the aggregate: it holds sequences of roles, users, groups, operations, assignments, permissions,
 * LDAP servers, password policies and IP filters, plus a nested synchronization struct, an int and
 * a key string. SUser nests SConnectionPolicy and a sequence of SExtraField, and SRole nests
 * SRestrictions. Constructors only copy arguments into fields, except two shorter overloads that
 * fill defaults. The sealed constant classes each expose one int with no instances.
 */
namespace garvito.ru.InfraServer.SecurityManager {
  #pragma warning disable 1591
  using System;
  using System.Runtime.InteropServices;
  using Ch.Elca.Iiop.Idl;


  /// <summary>
  /// Wire format of a role: eight fields marshalled in the order given by
  /// ExplicitSerializationOrderNr, which must match the IDL struct on the peer. Renumbering,
  /// reordering or changing the WideChar flag changes the bytes on the wire. LayoutKind.Auto
  /// affects only the in-memory layout.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [IdlStruct]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SRole:1.0")]
  public struct SRole : IIdlEntity {
    
    /// <summary>
    /// WideChar(false) marshals this as an IDL string (narrow characters), whereas name and comment
    /// below use WideChar(true), an IDL wstring.
    /// </summary>
    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(false)]
    public string index;
    
    /// <summary>
    /// Wide string, so display text outside the narrow character set survives marshalling.
    /// </summary>
    [ExplicitSerializationOrderNr(1)]
    [StringValue]
    [WideChar(true)]
    public string name;
    
    [ExplicitSerializationOrderNr(2)]
    [StringValue]
    [WideChar(true)]
    public string comment;
    
    [ExplicitSerializationOrderNr(3)]
    [StringValue]
    [WideChar(false)]
    public string timezone;
    
    [ExplicitSerializationOrderNr(4)]
    [StringValue]
    [WideChar(false)]
    public string cloudId;
    
    [ExplicitSerializationOrderNr(5)]
    [StringValue]
    [WideChar(false)]
    public string supervisor;
    
    [ExplicitSerializationOrderNr(6)]
    [StringValue]
    [WideChar(false)]
    public string supervisorExport;
    
    /// <summary>
    /// The only non-string member; its layout comes from SRestrictions' own attributes and is
    /// marshalled last.
    /// </summary>
    [ExplicitSerializationOrderNr(7)]
    public SRestrictions restrictions;
    
    /// <summary>
    /// Chains to the seven-argument constructor so every field is definitely assigned, then
    /// replaces the placeholder restrictions with the given value. The empty SLimit array created
    /// there is discarded.
    /// </summary>
    public SRole(string index, string name, string comment, string timezone, string cloudId, string supervisor, string supervisorExport, SRestrictions restrictions)
      : this(index, name, comment, timezone, cloudId, supervisor, supervisorExport) {
      this.restrictions = restrictions;
    }
    
    /// <summary>
    /// Callers who have no restrictions use this overload and still get a constructed SRestrictions
    /// rather than the struct's default value.
    /// </summary>
    public SRole(string index, string name, string comment, string timezone, string cloudId, string supervisor, string supervisorExport) {
      this.index = index;
      this.name = name;
      this.comment = comment;
      this.timezone = timezone;
      this.cloudId = cloudId;
      this.supervisor = supervisor;
      this.supervisorExport = supervisorExport;
      // A zero-length SLimit array gives restrictions a list with no limits in it.
      this.restrictions = new SRestrictions(new SLimit[0]);
    }
  }
  
  /// <summary>
  /// Group record with a narrow index and wide name and comment, marshalled in that order.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [IdlStruct]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SGroup:1.0")]
  public struct SGroup : IIdlEntity {
    
    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(false)]
    public string index;
    
    [ExplicitSerializationOrderNr(1)]
    [StringValue]
    [WideChar(true)]
    public string name;
    
    [ExplicitSerializationOrderNr(2)]
    [StringValue]
    [WideChar(true)]
    public string comment;
    
    public SGroup(string index, string name, string comment) {
      this.index = index;
      this.name = name;
      this.comment = comment;
    }
  }
  
  /// <summary>
  /// Same three-field shape as SGroup but bound to a different repository ID, so the two are
  /// distinct IDL types on the wire.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [IdlStruct]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SOperation:1.0")]
  public struct SOperation : IIdlEntity {
    
    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(false)]
    public string index;
    
    [ExplicitSerializationOrderNr(1)]
    [StringValue]
    [WideChar(true)]
    public string name;
    
    [ExplicitSerializationOrderNr(2)]
    [StringValue]
    [WideChar(true)]
    public string comment;
    
    public SOperation(string index, string name, string comment) {
      this.index = index;
      this.name = name;
      this.comment = comment;
    }
  }
  
  /// <summary>
  /// Two ints marshalled as IDL long values, webCount then mobileCount; nothing here checks their
  /// range or sign.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [IdlStruct]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SConnectionPolicy:1.0")]
  public struct SConnectionPolicy : IIdlEntity {
    
    [ExplicitSerializationOrderNr(0)]
    public int webCount;
    
    [ExplicitSerializationOrderNr(1)]
    public int mobileCount;
    
    public SConnectionPolicy(int webCount, int mobileCount) {
      this.webCount = webCount;
      this.mobileCount = mobileCount;
    }
  }
  
  /// <summary>
  /// A name and value pair, both wide strings, carried in SUser.extraFields.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [IdlStruct]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SExtraField:1.0")]
  public struct SExtraField : IIdlEntity {
    
    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(true)]
    public string fieldName;
    
    [ExplicitSerializationOrderNr(1)]
    [StringValue]
    [WideChar(true)]
    public string fieldValue;
    
    public SExtraField(string fieldName, string fieldValue) {
      this.fieldName = fieldName;
      this.fieldValue = fieldValue;
    }
  }
  
  /// <summary>
  /// User record of sixteen fields. The date fields are narrow strings, not numeric types, so any
  /// date format is set by the peer and not checked here.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [IdlStruct]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SUser:1.0")]
  public struct SUser : IIdlEntity {
    
    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(false)]
    public string index;
    
    [ExplicitSerializationOrderNr(1)]
    [StringValue]
    [WideChar(true)]
    public string login;
    
    [ExplicitSerializationOrderNr(2)]
    [StringValue]
    [WideChar(true)]
    public string name;
    
    [ExplicitSerializationOrderNr(3)]
    [StringValue]
    [WideChar(true)]
    public string comment;
    
    [ExplicitSerializationOrderNr(4)]
    [StringValue]
    [WideChar(false)]
    public string telephone;
    
    [ExplicitSerializationOrderNr(5)]
    [StringValue]
    [WideChar(false)]
    public string email;
    
    [ExplicitSerializationOrderNr(6)]
    [StringValue]
    [WideChar(false)]
    public string dateCreated;
    
    [ExplicitSerializationOrderNr(7)]
    [StringValue]
    [WideChar(false)]
    public string dateExpires;
    
    /// <summary>
    /// Marshalled as an IDL boolean between the narrow dateExpires and ldapServerId strings.
    /// </summary>
    [ExplicitSerializationOrderNr(8)]
    public bool enabled;
    
    [ExplicitSerializationOrderNr(9)]
    [StringValue]
    [WideChar(false)]
    public string ldapServerId;
    
    [ExplicitSerializationOrderNr(10)]
    [StringValue]
    [WideChar(true)]
    public string ldapLogin;
    
    [ExplicitSerializationOrderNr(11)]
    [StringValue]
    [WideChar(true)]
    public string ldapDomainName;
    
    /// <summary>
    /// Nested struct marshalled inline at position 12, so its two ints sit between ldapDomainName
    /// and cloudId on the wire.
    /// </summary>
    [ExplicitSerializationOrderNr(12)]
    public garvito.ru.InfraServer.SecurityManager.SConnectionPolicy connectionPolicy;
    
    [ExplicitSerializationOrderNr(13)]
    [StringValue]
    [WideChar(false)]
    public string cloudId;
    
    /// <summary>
    /// A 64-bit long, the only such field in these structs; its unit and epoch are not defined
    /// here.
    /// </summary>
    [ExplicitSerializationOrderNr(14)]
    public long lockedTill;
    
    /// <summary>
    /// IdlSequence marks the array as an IDL sequence of SExtraField; the element layout comes from
    /// SExtraField's attributes.
    /// </summary>
    [ExplicitSerializationOrderNr(15)]
    [IdlSequence(0)]
    public garvito.ru.InfraServer.SecurityManager.SExtraField[] extraFields;
    
    /// <summary>
    /// Copies each argument unchanged. extraFields keeps a reference to the caller's array, so
    /// later changes the caller makes to that array show through this struct.
    /// </summary>
    public SUser(string index, string login, string name, string comment, string telephone, string email, string dateCreated, string dateExpires, bool enabled, string ldapServerId, string ldapLogin, string ldapDomainName, garvito.ru.InfraServer.SecurityManager.SConnectionPolicy connectionPolicy, string cloudId, long lockedTill, SExtraField[] extraFields) {
      this.index = index;
      this.login = login;
      this.name = name;
      this.comment = comment;
      this.telephone = telephone;
      this.email = email;
      this.dateCreated = dateCreated;
      this.dateExpires = dateExpires;
      this.enabled = enabled;
      this.ldapServerId = ldapServerId;
      this.ldapLogin = ldapLogin;
      this.ldapDomainName = ldapDomainName;
      this.connectionPolicy = connectionPolicy;
      this.cloudId = cloudId;
      this.lockedTill = lockedTill;
      this.extraFields = extraFields;
    }
  }
  
  /// <summary>
  /// Pairs a userId with a roleId, both narrow strings.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [IdlStruct]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SUserAssignment:1.0")]
  public struct SUserAssignment : IIdlEntity {
    
    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(false)]
    public string userId;
    
    [ExplicitSerializationOrderNr(1)]
    [StringValue]
    [WideChar(false)]
    public string roleId;
    
    public SUserAssignment(string userId, string roleId) {
      this.userId = userId;
      this.roleId = roleId;
    }
  }
  
  /// <summary>
  /// Triple of narrow string ids marshalled as roleId, operationId, groupId; the order is fixed by
  /// the numbers, not by the field names.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [IdlStruct]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SGroupPermission:1.0")]
  public struct SGroupPermission : IIdlEntity {
    
    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(false)]
    public string roleId;
    
    [ExplicitSerializationOrderNr(1)]
    [StringValue]
    [WideChar(false)]
    public string operationId;
    
    [ExplicitSerializationOrderNr(2)]
    [StringValue]
    [WideChar(false)]
    public string groupId;
    
    public SGroupPermission(string roleId, string operationId, string groupId) {
      this.roleId = roleId;
      this.operationId = operationId;
      this.groupId = groupId;
    }
  }
  
  /// <summary>
  /// LDAP server settings of fourteen fields. The last two, searchMode and searchGroup, get
  /// defaults from the twelve-argument constructor when callers do not supply them.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [IdlStruct]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SLDAPServer:1.0")]
  public struct SLDAPServer : IIdlEntity {
    
    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(false)]
    public string index;
    
    [ExplicitSerializationOrderNr(1)]
    [StringValue]
    [WideChar(false)]
    public string serverName;
    
    [ExplicitSerializationOrderNr(2)]
    [StringValue]
    [WideChar(true)]
    public string friendlyName;
    
    [ExplicitSerializationOrderNr(3)]
    public int port;
    
    [ExplicitSerializationOrderNr(4)]
    [StringValue]
    [WideChar(true)]
    public string baseDn;
    
    [ExplicitSerializationOrderNr(5)]
    [StringValue]
    [WideChar(true)]
    public string login;
    
    /// <summary>
    /// Narrow string, so only characters of the narrow set marshal as written.
    /// </summary>
    [ExplicitSerializationOrderNr(6)]
    [StringValue]
    [WideChar(false)]
    public string pwd;
    
    [ExplicitSerializationOrderNr(7)]
    public bool useSSL;
    
    [ExplicitSerializationOrderNr(8)]
    [StringValue]
    [WideChar(true)]
    public string searchFilter;
    
    [ExplicitSerializationOrderNr(9)]
    [StringValue]
    [WideChar(true)]
    public string loginAttribute;
    
    [ExplicitSerializationOrderNr(10)]
    [StringValue]
    [WideChar(true)]
    public string dnAttribute;
    
    /// <summary>
    /// Narrow strings carrying both StringValue and IdlSequence, so each element is marshalled as
    /// an IDL string inside a sequence.
    /// </summary>
    [ExplicitSerializationOrderNr(11)]
    [StringValue]
    [WideChar(false)]
    [IdlSequence(0)]
    public string[] rolesAssignmentsForNewUsers;
    
    /// <summary>
    /// Enum marshalled at position 12; its values come from ELDAPSearchMode.
    /// </summary>
    [ExplicitSerializationOrderNr(12)]
    public ELDAPSearchMode searchMode;
    
    [ExplicitSerializationOrderNr(13)]
    [StringValue]
    [WideChar(true)]
    public string searchGroup;
    
    /// <summary>
    /// Chains to the twelve-argument constructor, which assigns every field, then overwrites the
    /// two defaults it set.
    /// </summary>
    public SLDAPServer(string index, string serverName, string friendlyName, int port, string baseDn, string login, string pwd, bool useSSL, string searchFilter, string loginAttribute, string dnAttribute, string[] rolesAssignmentsForNewUsers, ELDAPSearchMode searchMode, string searchGroup)
      : this(index, serverName, friendlyName, port, baseDn, login, pwd, useSSL, searchFilter, loginAttribute, dnAttribute, rolesAssignmentsForNewUsers) {
      this.searchMode = searchMode;
      this.searchGroup = searchGroup;
    }
    
    /// <summary>
    /// Assigns all twelve given fields and defaults the remaining two, so a struct built here is
    /// fully populated.
    /// </summary>
    public SLDAPServer(string index, string serverName, string friendlyName, int port, string baseDn, string login, string pwd, bool useSSL, string searchFilter, string loginAttribute, string dnAttribute, string[] rolesAssignmentsForNewUsers) {
      this.index = index;
      this.serverName = serverName;
      this.friendlyName = friendlyName;
      this.port = port;
      this.baseDn = baseDn;
      this.login = login;
      this.pwd = pwd;
      this.useSSL = useSSL;
      this.searchFilter = searchFilter;
      this.loginAttribute = loginAttribute;
      this.dnAttribute = dnAttribute;
      this.rolesAssignmentsForNewUsers = rolesAssignmentsForNewUsers;
      // Defaults to AUTOMATIC, and searchGroup to an empty string rather than null.
      this.searchMode = ELDAPSearchMode.AUTOMATIC;
      this.searchGroup = string.Empty;
    }
  }
  
  /// <summary>
  /// Wraps one narrow string, marshalled as a struct of a single field.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [IdlStruct]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/CloudSynchronizationData:1.0")]
  public struct CloudSynchronizationData : IIdlEntity {
    
    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(false)]
    public string synchronizationVersion;
    
    public CloudSynchronizationData(string synchronizationVersion) {
      this.synchronizationVersion = synchronizationVersion;
    }
  }
  
  /// <summary>
  /// Password policy with a wide name, a narrow guid, six ints and one boolean, in that wire order.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [IdlStruct]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/PasswordPolicy:1.0")]
  public struct PasswordPolicy : IIdlEntity {
    
    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(true)]
    public string policyName;
    
    [ExplicitSerializationOrderNr(1)]
    [StringValue]
    [WideChar(false)]
    public string guid;
    
    [ExplicitSerializationOrderNr(2)]
    public int minimumPasswordLength;
    
    [ExplicitSerializationOrderNr(3)]
    public int maximumPasswordAgeDays;
    
    [ExplicitSerializationOrderNr(4)]
    public int passwordHistoryCount;
    
    [ExplicitSerializationOrderNr(5)]
    public int maximumFailedLogonAttempts;
    
    [ExplicitSerializationOrderNr(6)]
    public int accountLockoutDurationMinutes;
    
    /// <summary>
    /// Declared as an int, not a bool like forbidMultipleUserSessions, so its wire type is IDL
    /// long.
    /// </summary>
    [ExplicitSerializationOrderNr(7)]
    public int passwordMustMeetComplexityRequirements;
    
    [ExplicitSerializationOrderNr(8)]
    public bool forbidMultipleUserSessions;
    
    public PasswordPolicy(string policyName, string guid, int minimumPasswordLength, int maximumPasswordAgeDays, int passwordHistoryCount, int maximumFailedLogonAttempts, int accountLockoutDurationMinutes, int passwordMustMeetComplexityRequirements, bool forbidMultipleUserSessions) {
      this.policyName = policyName;
      this.guid = guid;
      this.minimumPasswordLength = minimumPasswordLength;
      this.maximumPasswordAgeDays = maximumPasswordAgeDays;
      this.passwordHistoryCount = passwordHistoryCount;
      this.maximumFailedLogonAttempts = maximumFailedLogonAttempts;
      this.accountLockoutDurationMinutes = accountLockoutDurationMinutes;
      this.passwordMustMeetComplexityRequirements = passwordMustMeetComplexityRequirements;
      this.forbidMultipleUserSessions = forbidMultipleUserSessions;
    }
  }
  
  /// <summary>
  /// One IP entry: a narrow guid and address string, then an int prefix; this struct does not parse
  /// or check the address.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [IdlStruct]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/IPFilter:1.0")]
  public struct IPFilter : IIdlEntity {
    
    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(false)]
    public string guid;
    
    [ExplicitSerializationOrderNr(1)]
    [StringValue]
    [WideChar(false)]
    public string ipAddress;
    
    [ExplicitSerializationOrderNr(2)]
    public int prefix;
    
    public IPFilter(string guid, string ipAddress, int prefix) {
      this.guid = guid;
      this.ipAddress = ipAddress;
      this.prefix = prefix;
    }
  }
  
  /// <summary>
  /// IDL constant mapping: ConstVal holds the value, and the private constructor stops instances
  /// being made.
  /// </summary>
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SIRM_FLAG_SHOW_UNDEFINED:1.0")]
  public sealed class SIRM_FLAG_SHOW_UNDEFINED : System.Object, IIdlEntity {
    
    #region Constants def 
    
    /// <summary>
    /// Zero sets no bit.
    /// </summary>
    public const int ConstVal = 0;
    #endregion Constants def 
    private SIRM_FLAG_SHOW_UNDEFINED() {
    }
  }
  
  /// <summary>
  /// Same pattern as the class above, with value 1.
  /// </summary>
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SIRM_FLAG_SHOW_WARNING_ADMIN:1.0")]
  public sealed class SIRM_FLAG_SHOW_WARNING_ADMIN : System.Object, IIdlEntity {
    
    #region Constants def 
    
    /// <summary>
    /// The values 1, 2, 4 and 8 in these classes each set a separate bit, so OR-ing two of them
    /// gives a distinct int, for example 1 | 8 = 9.
    /// </summary>
    public const int ConstVal = 1;
    #endregion Constants def 
    private SIRM_FLAG_SHOW_WARNING_ADMIN() {
    }
  }
  
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SIRM_FLAG_SHOW_WARNING_ALL:1.0")]
  public sealed class SIRM_FLAG_SHOW_WARNING_ALL : System.Object, IIdlEntity {
    
    #region Constants def 
    
    public const int ConstVal = 2;
    #endregion Constants def 
    private SIRM_FLAG_SHOW_WARNING_ALL() {
    }
  }
  
  /// <summary>
  /// Value 4, the third bit.
  /// </summary>
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SIRM_FLAG_DISABLE_UI:1.0")]
  public sealed class SIRM_FLAG_DISABLE_UI : System.Object, IIdlEntity {
    
    #region Constants def 
    
    public const int ConstVal = 4;
    #endregion Constants def 
    private SIRM_FLAG_DISABLE_UI() {
    }
  }
  
  /// <summary>
  /// Value 8, the highest bit among these classes.
  /// </summary>
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SIRM_FLAG_STOP_NONVITAL_SERVICES:1.0")]
  public sealed class SIRM_FLAG_STOP_NONVITAL_SERVICES : System.Object, IIdlEntity {
    
    #region Constants def 
    
    public const int ConstVal = 8;
    #endregion Constants def 
    private SIRM_FLAG_STOP_NONVITAL_SERVICES() {
    }
  }
  
  /// <summary>
  /// Aggregate of all the other records. Eleven of its thirteen members are sequences or nested
  /// structs, so marshalling it marshals every contained struct in turn, using each one's own order
  /// numbers.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [IdlStruct]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SConfig:1.0")]
  public struct SConfig : IIdlEntity {
    
    /// <summary>
    /// Each array member marks an IDL sequence; element layout comes from SRole.
    /// </summary>
    [ExplicitSerializationOrderNr(0)]
    [IdlSequence(0)]
    public garvito.ru.InfraServer.SecurityManager.SRole[] roles;
    
    [ExplicitSerializationOrderNr(1)]
    [IdlSequence(0)]
    public garvito.ru.InfraServer.SecurityManager.SUser[] users;
    
    [ExplicitSerializationOrderNr(2)]
    [IdlSequence(0)]
    public garvito.ru.InfraServer.SecurityManager.SGroup[] groups;
    
    [ExplicitSerializationOrderNr(3)]
    [IdlSequence(0)]
    public garvito.ru.InfraServer.SecurityManager.SOperation[] operations;
    
    [ExplicitSerializationOrderNr(4)]
    [IdlSequence(0)]
    public garvito.ru.InfraServer.SecurityManager.SUserAssignment[] userAssignments;
    
    [ExplicitSerializationOrderNr(5)]
    [IdlSequence(0)]
    public garvito.ru.InfraServer.SecurityManager.SGroupPermission[] groupPermissions;
    
    [ExplicitSerializationOrderNr(6)]
    [IdlSequence(0)]
    public garvito.ru.InfraServer.SecurityManager.SLDAPServer[] LDAPServers;
    
    /// <summary>
    /// Nested struct, not a sequence, so it is marshalled inline as its one string.
    /// </summary>
    [ExplicitSerializationOrderNr(7)]
    public garvito.ru.InfraServer.SecurityManager.CloudSynchronizationData synchronizationData;
    
    [ExplicitSerializationOrderNr(8)]
    [IdlSequence(0)]
    public garvito.ru.InfraServer.SecurityManager.PasswordPolicy[] pwdPolicy;
    
    [ExplicitSerializationOrderNr(9)]
    [IdlSequence(0)]
    public garvito.ru.InfraServer.SecurityManager.IPFilter[] IPFilters;
    
    /// <summary>
    /// Same element type as IPFilters but a separate sequence at position 10, so the two lists stay
    /// apart on the wire.
    /// </summary>
    [ExplicitSerializationOrderNr(10)]
    [IdlSequence(0)]
    public garvito.ru.InfraServer.SecurityManager.IPFilter[] TrustedIPList;
    
    /// <summary>
    /// A plain int on the wire, marshalled as IDL long.
    /// </summary>
    [ExplicitSerializationOrderNr(11)]
    public int systemIntegrityReactionMode;
    
    /// <summary>
    /// Attribute order inside the brackets does not matter; the order number 12 alone places this
    /// last.
    /// </summary>
    [StringValue]
    [ExplicitSerializationOrderNr(12)]
    [WideChar(false)]
    public string cloudPublicKey;
    
    /// <summary>
    /// Stores each argument unchanged. The arrays are kept by reference, not copied, so mutating a
    /// passed array later also changes this config.
    /// </summary>
    public SConfig(SRole[] roles, SUser[] users, SGroup[] groups, SOperation[] operations, SUserAssignment[] userAssignments, SGroupPermission[] groupPermissions, SLDAPServer[] LDAPServers, CloudSynchronizationData synchronizationData, PasswordPolicy[] pwdPolicy, IPFilter[] IPFilters, IPFilter[] TrustedIPList, int systemIntegrityReactionMode, string cloudPublicKey) {
      this.roles = roles;
      this.users = users;
      this.groups = groups;
      this.operations = operations;
      this.userAssignments = userAssignments;
      this.groupPermissions = groupPermissions;
      this.LDAPServers = LDAPServers;
      this.synchronizationData = synchronizationData;
      this.pwdPolicy = pwdPolicy;
      this.IPFilters = IPFilters;
      this.TrustedIPList = TrustedIPList;
      this.systemIntegrityReactionMode = systemIntegrityReactionMode;
      this.cloudPublicKey = cloudPublicKey;
    }
  }
}
#pragma warning restore 1591
