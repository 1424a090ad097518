/*
 * Declares the wire types that carry security-manager configuration, password and two-factor
 * requests, and their error signals between CORBA peers through IIOP.NET. Each struct is
 * marshalled as an IDL struct whose fields go out in the order set by
 * ExplicitSerializationOrderNr, and each type is matched to its peer's definition by its
 * repository id string. The config structs hold full snapshots, SConfigPacket holds a delta, and
 * the three Modification structs pair a ModificationMethod with the data it applies to. The
 * exception classes carry no fields and are told apart only by type and repository id. Renaming a
 * field is harmless on the wire, but reordering, renumbering or changing a repository id breaks
 * agreement with the peer's IDL.
 */
namespace garvito.ru.InfraServer.SecurityManager
{
    using System;
    using System.Runtime.InteropServices;
    using Ch.Elca.Iiop.Idl;
    using Ch.Elca.Iiop;
    using omg.org.CORBA;
    using omg;
    
    
    /// <summary>
    /// Snapshot of users and their assignments, marshalled as two unbounded sequences, users first
    /// and then userAssignments.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Auto)]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SUsersConfig:1.0")]
    [ExplicitSerializationOrdered()]
    public struct SUsersConfig : Ch.Elca.Iiop.Idl.IIdlEntity
    {
        
        /// <summary>
        /// IdlSequence(0L) maps the array to an IDL sequence with bound 0, which IIOP.NET treats as
        /// unbounded, so any array length is accepted here and on every other sequence field in
        /// this file.
        /// </summary>
        [ExplicitSerializationOrderNr(0)]
        [IdlSequence(0L)]
        public garvito.ru.InfraServer.SecurityManager.SUser[] users;
        
        [ExplicitSerializationOrderNr(1)]
        [IdlSequence(0L)]
        public garvito.ru.InfraServer.SecurityManager.SUserAssignment[] userAssignments;
        
        /// <summary>
        /// Stores both array references as given, without copying, so later changes to the caller's
        /// arrays show through this struct until it is marshalled.
        /// </summary>
        public SUsersConfig(garvito.ru.InfraServer.SecurityManager.SUser[] users, garvito.ru.InfraServer.SecurityManager.SUserAssignment[] userAssignments)
        {
            this.users = users;
            this.userAssignments = userAssignments;
        }
    }

    /// <summary>
    /// Snapshot of password policies, the IP filter list, the trusted IP list and an integer mode,
    /// sent in that order; IPFilters and TrustedIPList share the IPFilter element type and differ
    /// only by position.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Auto)]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SPoliciesConfig:1.0")]
    [ExplicitSerializationOrdered()]
    public struct SPoliciesConfig : Ch.Elca.Iiop.Idl.IIdlEntity
    {
        
        [ExplicitSerializationOrderNr(0)]
        [IdlSequence(0L)]
        public garvito.ru.InfraServer.SecurityManager.PasswordPolicy[] pwdPolicy;
        
        [ExplicitSerializationOrderNr(1)]
        [IdlSequence(0L)]
        public garvito.ru.InfraServer.SecurityManager.IPFilter[] IPFilters;
        
        [ExplicitSerializationOrderNr(2)]
        [IdlSequence(0L)]
        public garvito.ru.InfraServer.SecurityManager.IPFilter[] TrustedIPList;
        
        /// <summary>
        /// Plain IDL long, order number 3, so it is written after the three sequences; its values
        /// are not interpreted anywhere in this file.
        /// </summary>
        [ExplicitSerializationOrderNr(3)]
        public int systemIntegrityReactionMode;
        
        /// <summary>
        /// Copies the four arguments into the fields one to one; the arrays keep the caller's
        /// references.
        /// </summary>
        public SPoliciesConfig(garvito.ru.InfraServer.SecurityManager.PasswordPolicy[] pwdPolicy, garvito.ru.InfraServer.SecurityManager.IPFilter[] IPFilters, garvito.ru.InfraServer.SecurityManager.IPFilter[] TrustedIPList, int systemIntegrityReactionMode)
        {
            this.pwdPolicy = pwdPolicy;
            this.IPFilters = IPFilters;
            this.TrustedIPList = TrustedIPList;
            this.systemIntegrityReactionMode = systemIntegrityReactionMode;
        }
    }

    /// <summary>
    /// Cloud settings: a CloudSynchronizationData struct followed by the cloud public key as a
    /// narrow IDL string.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Auto)]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SCloudConfig:1.0")]
    [ExplicitSerializationOrdered()]
    public struct SCloudConfig : Ch.Elca.Iiop.Idl.IIdlEntity
    {
        
        /// <summary>
        /// Embedded struct rather than a sequence, so it is always marshalled in full and has no
        /// empty form on the wire.
        /// </summary>
        [ExplicitSerializationOrderNr(0)]
        public garvito.ru.InfraServer.SecurityManager.CloudSynchronizationData synchronizationData;
        
        /// <summary>
        /// StringValue with WideChar(false) marshals the field as an IDL string, not a wstring or
        /// boxed value, so it is sent in the connection's narrow character set; the same pairing is
        /// used on every string field in this file.
        /// </summary>
        [ExplicitSerializationOrderNr(1)]
        [StringValue()]
        [WideChar(false)]
        public string cloudPublicKey;
        
        public SCloudConfig(garvito.ru.InfraServer.SecurityManager.CloudSynchronizationData synchronizationData, string cloudPublicKey)
        {
            this.synchronizationData = synchronizationData;
            this.cloudPublicKey = cloudPublicKey;
        }
    }

    /// <summary>
    /// Pairs a ModificationMethod with a sequence of password policies, so a receiver reads the
    /// method before the data it applies to.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Auto)]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/PasswordPoliciesModification:1.0")]
    [ExplicitSerializationOrdered()]
    public struct PasswordPoliciesModification : Ch.Elca.Iiop.Idl.IIdlEntity
    {
        
        /// <summary>
        /// Order number 0 puts the method ahead of the data, the same layout used by
        /// IPFiltersModification and CloudPublicKeyModification.
        /// </summary>
        [ExplicitSerializationOrderNr(0)]
        public garvito.ru.InfraServer.SecurityManager.ModificationMethod method;
        
        [ExplicitSerializationOrderNr(1)]
        [IdlSequence(0L)]
        public garvito.ru.InfraServer.SecurityManager.PasswordPolicy[] data;
        
        public PasswordPoliciesModification(garvito.ru.InfraServer.SecurityManager.ModificationMethod method, garvito.ru.InfraServer.SecurityManager.PasswordPolicy[] data)
        {
            this.method = method;
            this.data = data;
        }
    }

    /// <summary>
    /// Same method-then-data layout as PasswordPoliciesModification but over IPFilter elements;
    /// SConfigPacket uses this one type for both its IP filter and trusted IP list changes.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Auto)]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/IPFiltersModification:1.0")]
    [ExplicitSerializationOrdered()]
    public struct IPFiltersModification : Ch.Elca.Iiop.Idl.IIdlEntity
    {
        
        [ExplicitSerializationOrderNr(0)]
        public garvito.ru.InfraServer.SecurityManager.ModificationMethod method;
        
        [ExplicitSerializationOrderNr(1)]
        [IdlSequence(0L)]
        public garvito.ru.InfraServer.SecurityManager.IPFilter[] data;
        
        public IPFiltersModification(garvito.ru.InfraServer.SecurityManager.ModificationMethod method, garvito.ru.InfraServer.SecurityManager.IPFilter[] data)
        {
            this.method = method;
            this.data = data;
        }
    }

    /// <summary>
    /// Method-then-value layout like the other Modification structs, with a single narrow string
    /// instead of a sequence.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Auto)]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/CloudPublicKeyModification:1.0")]
    [ExplicitSerializationOrdered()]
    public struct CloudPublicKeyModification : Ch.Elca.Iiop.Idl.IIdlEntity
    {
        
        [ExplicitSerializationOrderNr(0)]
        public garvito.ru.InfraServer.SecurityManager.ModificationMethod method;
        
        [ExplicitSerializationOrderNr(1)]
        [StringValue()]
        [WideChar(false)]
        public string cloudPublicKey;
        
        /// <summary>
        /// Stores the method and key as given; a null key reaches the marshaller unchanged.
        /// </summary>
        public CloudPublicKeyModification(garvito.ru.InfraServer.SecurityManager.ModificationMethod method, string cloudPublicKey)
        {
            this.method = method;
            this.cloudPublicKey = cloudPublicKey;
        }
    }

    /// <summary>
    /// Configuration delta with 24 members numbered 0 to 23: removals at 0 to 5, modifications at 6
    /// to 10, additions at 11 to 17, then six single-valued members at 18 to 23. Each member is
    /// written on every send, so an unused list still goes out as a sequence and each embedded
    /// struct is sent whole; a new member has to be appended at 24 on both peers rather than
    /// inserted.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Auto)]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SConfigPacket:1.0")]
    [ExplicitSerializationOrdered()]
    public struct SConfigPacket : Ch.Elca.Iiop.Idl.IIdlEntity
    {
        
        /// <summary>
        /// Removals at 0 to 3 are sent as narrow strings, not full records; the removed assignments
        /// and permissions at 4 and 5 carry whole structs instead.
        /// </summary>
        [ExplicitSerializationOrderNr(0)]
        [StringValue()]
        [WideChar(false)]
        [IdlSequence(0L)]
        public string[] removedUsers;
        
        [ExplicitSerializationOrderNr(1)]
        [StringValue()]
        [WideChar(false)]
        [IdlSequence(0L)]
        public string[] removedRoles;
        
        [ExplicitSerializationOrderNr(2)]
        [StringValue()]
        [WideChar(false)]
        [IdlSequence(0L)]
        public string[] removedLDAPServers;
        
        [ExplicitSerializationOrderNr(3)]
        [StringValue()]
        [WideChar(false)]
        [IdlSequence(0L)]
        public string[] removedOperations;
        
        /// <summary>
        /// Uses the same SUserAssignment element type as addedUserAssignments at 15 and
        /// SUsersConfig.userAssignments, so one record shape serves listing, adding and removing.
        /// </summary>
        [ExplicitSerializationOrderNr(4)]
        [IdlSequence(0L)]
        public garvito.ru.InfraServer.SecurityManager.SUserAssignment[] removedUserAssignments;
        
        /// <summary>
        /// SGroupPermission records, the same element type as addedPermissions at 16.
        /// </summary>
        [ExplicitSerializationOrderNr(5)]
        [IdlSequence(0L)]
        public garvito.ru.InfraServer.SecurityManager.SGroupPermission[] removedPermissions;
        
        /// <summary>
        /// Modifications at 6 to 10 carry whole records of the same element types as the matching
        /// added lists, SRole, SUser, SGroup, SOperation and SLDAPServer.
        /// </summary>
        [ExplicitSerializationOrderNr(6)]
        [IdlSequence(0L)]
        public garvito.ru.InfraServer.SecurityManager.SRole[] modifiedRoles;
        
        [ExplicitSerializationOrderNr(7)]
        [IdlSequence(0L)]
        public garvito.ru.InfraServer.SecurityManager.SUser[] modifiedUsers;
        
        [ExplicitSerializationOrderNr(8)]
        [IdlSequence(0L)]
        public garvito.ru.InfraServer.SecurityManager.SGroup[] modifiedGroups;
        
        [ExplicitSerializationOrderNr(9)]
        [IdlSequence(0L)]
        public garvito.ru.InfraServer.SecurityManager.SOperation[] modifiedOperations;
        
        [ExplicitSerializationOrderNr(10)]
        [IdlSequence(0L)]
        public garvito.ru.InfraServer.SecurityManager.SLDAPServer[] modifiedLDAPServers;
        
        /// <summary>
        /// Additions at 11 to 17 mirror the modification lists and add user assignments and
        /// permissions; element types match the removed and modified lists.
        /// </summary>
        [ExplicitSerializationOrderNr(11)]
        [IdlSequence(0L)]
        public garvito.ru.InfraServer.SecurityManager.SRole[] addedRoles;
        
        [ExplicitSerializationOrderNr(12)]
        [IdlSequence(0L)]
        public garvito.ru.InfraServer.SecurityManager.SUser[] addedUsers;
        
        [ExplicitSerializationOrderNr(13)]
        [IdlSequence(0L)]
        public garvito.ru.InfraServer.SecurityManager.SGroup[] addedGroups;
        
        [ExplicitSerializationOrderNr(14)]
        [IdlSequence(0L)]
        public garvito.ru.InfraServer.SecurityManager.SOperation[] addedOperations;
        
        [ExplicitSerializationOrderNr(15)]
        [IdlSequence(0L)]
        public garvito.ru.InfraServer.SecurityManager.SUserAssignment[] addedUserAssignments;
        
        [ExplicitSerializationOrderNr(16)]
        [IdlSequence(0L)]
        public garvito.ru.InfraServer.SecurityManager.SGroupPermission[] addedPermissions;
        
        [ExplicitSerializationOrderNr(17)]
        [IdlSequence(0L)]
        public garvito.ru.InfraServer.SecurityManager.SLDAPServer[] addedLDAPServers;
        
        /// <summary>
        /// Bare CloudSynchronizationData with no ModificationMethod beside it, unlike members 19 to
        /// 21 and 23, which each carry a method in front of their data.
        /// </summary>
        [ExplicitSerializationOrderNr(18)]
        public garvito.ru.InfraServer.SecurityManager.CloudSynchronizationData modifiedSynchronizationData;
        
        /// <summary>
        /// A PasswordPoliciesModification: its method is marshalled first, then its policy
        /// sequence, both nested inside this packet at position 19.
        /// </summary>
        [ExplicitSerializationOrderNr(19)]
        public garvito.ru.InfraServer.SecurityManager.PasswordPoliciesModification modifiedPwdPolicy;
        
        /// <summary>
        /// Positions 20 and 21 share IPFiltersModification; position 20 corresponds to
        /// SPoliciesConfig.IPFilters and 21 to SPoliciesConfig.TrustedIPList, and swapping them
        /// would swap the two lists on the receiver.
        /// </summary>
        [ExplicitSerializationOrderNr(20)]
        public garvito.ru.InfraServer.SecurityManager.IPFiltersModification modifiedIPFilters;
        
        [ExplicitSerializationOrderNr(21)]
        public garvito.ru.InfraServer.SecurityManager.IPFiltersModification modifiedTrustedIPList;
        
        /// <summary>
        /// Bare integer at position 22, the same field name and type as SPoliciesConfig's fourth
        /// member, but not wrapped in a method struct.
        /// </summary>
        [ExplicitSerializationOrderNr(22)]
        public int systemIntegrityReactionMode;
        
        /// <summary>
        /// Last member, position 23; the cloud key change is sent here with its own method,
        /// separate from the synchronization data at 18.
        /// </summary>
        [ExplicitSerializationOrderNr(23)]
        public garvito.ru.InfraServer.SecurityManager.CloudPublicKeyModification modifiedCloudPublicKey;
        
        /// <summary>
        /// Assigns all 24 arguments to the fields of the same names in declaration order; arrays
        /// and nested structs are stored as given, and nested structs are copied by value as the C#
        /// language requires.
        /// </summary>
        public SConfigPacket(string[] removedUsers, string[] removedRoles, string[] removedLDAPServers, string[] removedOperations, garvito.ru.InfraServer.SecurityManager.SUserAssignment[] removedUserAssignments, garvito.ru.InfraServer.SecurityManager.SGroupPermission[] removedPermissions, garvito.ru.InfraServer.SecurityManager.SRole[] modifiedRoles, garvito.ru.InfraServer.SecurityManager.SUser[] modifiedUsers, garvito.ru.InfraServer.SecurityManager.SGroup[] modifiedGroups, garvito.ru.InfraServer.SecurityManager.SOperation[] modifiedOperations, garvito.ru.InfraServer.SecurityManager.SLDAPServer[] modifiedLDAPServers, garvito.ru.InfraServer.SecurityManager.SRole[] addedRoles, garvito.ru.InfraServer.SecurityManager.SUser[] addedUsers, garvito.ru.InfraServer.SecurityManager.SGroup[] addedGroups, garvito.ru.InfraServer.SecurityManager.SOperation[] addedOperations, garvito.ru.InfraServer.SecurityManager.SUserAssignment[] addedUserAssignments, garvito.ru.InfraServer.SecurityManager.SGroupPermission[] addedPermissions, garvito.ru.InfraServer.SecurityManager.SLDAPServer[] addedLDAPServers, garvito.ru.InfraServer.SecurityManager.CloudSynchronizationData modifiedSynchronizationData, garvito.ru.InfraServer.SecurityManager.PasswordPoliciesModification modifiedPwdPolicy, garvito.ru.InfraServer.SecurityManager.IPFiltersModification modifiedIPFilters, garvito.ru.InfraServer.SecurityManager.IPFiltersModification modifiedTrustedIPList, int systemIntegrityReactionMode, garvito.ru.InfraServer.SecurityManager.CloudPublicKeyModification modifiedCloudPublicKey)
        {
            this.removedUsers = removedUsers;
            this.removedRoles = removedRoles;
            this.removedLDAPServers = removedLDAPServers;
            this.removedOperations = removedOperations;
            this.removedUserAssignments = removedUserAssignments;
            this.removedPermissions = removedPermissions;
            this.modifiedRoles = modifiedRoles;
            this.modifiedUsers = modifiedUsers;
            this.modifiedGroups = modifiedGroups;
            this.modifiedOperations = modifiedOperations;
            this.modifiedLDAPServers = modifiedLDAPServers;
            this.addedRoles = addedRoles;
            this.addedUsers = addedUsers;
            this.addedGroups = addedGroups;
            this.addedOperations = addedOperations;
            this.addedUserAssignments = addedUserAssignments;
            this.addedPermissions = addedPermissions;
            this.addedLDAPServers = addedLDAPServers;
            this.modifiedSynchronizationData = modifiedSynchronizationData;
            this.modifiedPwdPolicy = modifiedPwdPolicy;
            this.modifiedIPFilters = modifiedIPFilters;
            this.modifiedTrustedIPList = modifiedTrustedIPList;
            this.systemIntegrityReactionMode = systemIntegrityReactionMode;
            this.modifiedCloudPublicKey = modifiedCloudPublicKey;
        }
    }

    /// <summary>
    /// A user id and a password, both narrow strings, userId first.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Auto)]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SUserPassword:1.0")]
    [ExplicitSerializationOrdered()]
    public struct SUserPassword : Ch.Elca.Iiop.Idl.IIdlEntity
    {
        
        [ExplicitSerializationOrderNr(0)]
        [StringValue()]
        [WideChar(false)]
        public string userId;
        
        [ExplicitSerializationOrderNr(1)]
        [StringValue()]
        [WideChar(false)]
        public string password;
        
        public SUserPassword(string userId, string password)
        {
            this.userId = userId;
            this.password = password;
        }
    }

    /// <summary>
    /// Extends the SUserPassword layout by appending expiresAt at position 2, so its first two
    /// members line up with SUserPassword, though the two remain distinct types with different
    /// repository ids.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Auto)]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SUserPasswordEx:1.0")]
    [ExplicitSerializationOrdered()]
    public struct SUserPasswordEx : Ch.Elca.Iiop.Idl.IIdlEntity
    {
        
        [ExplicitSerializationOrderNr(0)]
        [StringValue()]
        [WideChar(false)]
        public string userId;
        
        [ExplicitSerializationOrderNr(1)]
        [StringValue()]
        [WideChar(false)]
        public string password;
        
        /// <summary>
        /// IDL long; no unit or epoch for it is defined in this file.
        /// </summary>
        [ExplicitSerializationOrderNr(2)]
        public int expiresAt;
        
        public SUserPasswordEx(string userId, string password, int expiresAt)
        {
            this.userId = userId;
            this.password = password;
            this.expiresAt = expiresAt;
        }
    }

    /// <summary>
    /// Per-user result: the id the result refers to and an integer status whose codes are not
    /// defined here.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Auto)]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SUserPasswordResult:1.0")]
    [ExplicitSerializationOrdered()]
    public struct SUserPasswordResult : Ch.Elca.Iiop.Idl.IIdlEntity
    {
        
        [ExplicitSerializationOrderNr(0)]
        [StringValue()]
        [WideChar(false)]
        public string userId;
        
        [ExplicitSerializationOrderNr(1)]
        public int status;
        
        public SUserPasswordResult(string userId, int status)
        {
            this.userId = userId;
            this.status = status;
        }
    }

    /// <summary>
    /// Request carrying a user id and a secret key as narrow strings, in that order.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Auto)]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SEnableGoogleAuth:1.0")]
    [ExplicitSerializationOrdered()]
    public struct SEnableGoogleAuth : Ch.Elca.Iiop.Idl.IIdlEntity
    {
        
        [ExplicitSerializationOrderNr(0)]
        [StringValue()]
        [WideChar(false)]
        public string userId;
        
        [ExplicitSerializationOrderNr(1)]
        [StringValue()]
        [WideChar(false)]
        public string secretKey;
        
        public SEnableGoogleAuth(string userId, string secretKey)
        {
            this.userId = userId;
            this.secretKey = secretKey;
        }
    }

    /// <summary>
    /// Reply with the same id-plus-status layout as SUserPasswordResult but a separate repository
    /// id, so the two are not interchangeable on the wire.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Auto)]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SEnableGoogleAuthResult:1.0")]
    [ExplicitSerializationOrdered()]
    public struct SEnableGoogleAuthResult : Ch.Elca.Iiop.Idl.IIdlEntity
    {
        
        [ExplicitSerializationOrderNr(0)]
        [StringValue()]
        [WideChar(false)]
        public string userId;
        
        [ExplicitSerializationOrderNr(1)]
        public int status;
        
        public SEnableGoogleAuthResult(string userId, int status)
        {
            this.userId = userId;
            this.status = status;
        }
    }

    /// <summary>
    /// Request with a user id, a flag and an integer code, marshalled in that order.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Auto)]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SDisableGoogleAuth:1.0")]
    [ExplicitSerializationOrdered()]
    public struct SDisableGoogleAuth : Ch.Elca.Iiop.Idl.IIdlEntity
    {
        
        [ExplicitSerializationOrderNr(0)]
        [StringValue()]
        [WideChar(false)]
        public string userId;
        
        /// <summary>
        /// Marshalled as an IDL boolean at position 1, ahead of verification_code.
        /// </summary>
        [ExplicitSerializationOrderNr(1)]
        public bool isVerifRequired;
        
        /// <summary>
        /// Integer code at position 2; it is always marshalled, whatever isVerifRequired holds.
        /// </summary>
        [ExplicitSerializationOrderNr(2)]
        public int verification_code;
        
        public SDisableGoogleAuth(string userId, bool isVerifRequired, int verification_code)
        {
            this.userId = userId;
            this.isVerifRequired = isVerifRequired;
            this.verification_code = verification_code;
        }
    }

    /// <summary>
    /// Reply with the same id-plus-status layout as the other result structs, under its own
    /// repository id.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Auto)]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SDisableGoogleAuthResult:1.0")]
    [ExplicitSerializationOrdered()]
    public struct SDisableGoogleAuthResult : Ch.Elca.Iiop.Idl.IIdlEntity
    {
        
        [ExplicitSerializationOrderNr(0)]
        [StringValue()]
        [WideChar(false)]
        public string userId;
        
        [ExplicitSerializationOrderNr(1)]
        public int status;
        
        public SDisableGoogleAuthResult(string userId, int status)
        {
            this.userId = userId;
            this.status = status;
        }
    }

    /// <summary>
    /// One-member struct holding an integer type; its values are not defined in this file.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Auto)]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SGetTFAInfoResult:1.0")]
    [ExplicitSerializationOrdered()]
    public struct SGetTFAInfoResult : Ch.Elca.Iiop.Idl.IIdlEntity
    {
        
        [ExplicitSerializationOrderNr(0)]
        public int type;
        
        public SGetTFAInfoResult(int type)
        {
            this.type = type;
        }
    }

    /// <summary>
    /// CORBA user exception with no data members, so on the wire it is recognised only by its
    /// repository id; the same shape is repeated for every exception class below.
    /// </summary>
    [Serializable()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/AuthBySecondFactorGeneralError:1.0")]
    [ExplicitSerializationOrdered()]
    public class AuthBySecondFactorGeneralError : AbstractUserException, IIdlEntity
    {
        
        /// <summary>
        /// Parameterless constructor passes nothing to AbstractUserException; the exception carries
        /// no detail beyond its type.
        /// </summary>
        public AuthBySecondFactorGeneralError() : 
                base()
        {
        }

        /// <summary>
        /// Adds nothing to the base serialization data because the class declares no fields; if a
        /// field is ever added it must be written here and read back in the protected constructor.
        /// </summary>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Deserialization constructor used by .NET runtime serialization; it only restores base
        /// state, which matches GetObjectData writing only base state.
        /// </summary>
        protected AuthBySecondFactorGeneralError(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
                base(info, context)
        {
        }
    }

    /// <summary>
    /// Fieldless user exception identified by its repository id, with the same constructor and
    /// GetObjectData pattern as AuthBySecondFactorGeneralError.
    /// </summary>
    [Serializable()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/AuthBySecondFactorInvalidCode:1.0")]
    [ExplicitSerializationOrdered()]
    public class AuthBySecondFactorInvalidCode : AbstractUserException, IIdlEntity
    {
        
        public AuthBySecondFactorInvalidCode() : 
                base()
        {
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        protected AuthBySecondFactorInvalidCode(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
                base(info, context)
        {
        }
    }

    /// <summary>
    /// Fieldless user exception; the peer raises it by repository id and it arrives with no extra
    /// data.
    /// </summary>
    [Serializable()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/AuthBySecondFactorTfaNotEnable:1.0")]
    [ExplicitSerializationOrdered()]
    public class AuthBySecondFactorTfaNotEnable : AbstractUserException, IIdlEntity
    {
        
        public AuthBySecondFactorTfaNotEnable() : 
                base()
        {
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        protected AuthBySecondFactorTfaNotEnable(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
                base(info, context)
        {
        }
    }

    /// <summary>
    /// Fieldless user exception with its own repository id; the name gives its meaning and the
    /// class carries no data.
    /// </summary>
    [Serializable()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/AuthBySecondFactorTfaTypeMismatch:1.0")]
    [ExplicitSerializationOrdered()]
    public class AuthBySecondFactorTfaTypeMismatch : AbstractUserException, IIdlEntity
    {
        
        public AuthBySecondFactorTfaTypeMismatch() : 
                base()
        {
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        protected AuthBySecondFactorTfaTypeMismatch(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
                base(info, context)
        {
        }
    }

    /// <summary>
    /// Fieldless user exception; a caller telling it apart from the other exceptions here has to
    /// catch by type, as none carries a code.
    /// </summary>
    [Serializable()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/AuthFailed:1.0")]
    [ExplicitSerializationOrdered()]
    public class AuthFailed : AbstractUserException, IIdlEntity
    {
        
        public AuthFailed() : 
                base()
        {
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        protected AuthFailed(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
                base(info, context)
        {
        }
    }

    /// <summary>
    /// Fieldless user exception identified only by its repository id.
    /// </summary>
    [Serializable()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/LoginTaken:1.0")]
    [ExplicitSerializationOrdered()]
    public class LoginTaken : AbstractUserException, IIdlEntity
    {
        
        public LoginTaken() : 
                base()
        {
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        protected LoginTaken(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
                base(info, context)
        {
        }
    }

    /// <summary>
    /// Fieldless user exception identified only by its repository id.
    /// </summary>
    [Serializable()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/PasswordWasInUse:1.0")]
    [ExplicitSerializationOrdered()]
    public class PasswordWasInUse : AbstractUserException, IIdlEntity
    {
        
        public PasswordWasInUse() : 
                base()
        {
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        protected PasswordWasInUse(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
                base(info, context)
        {
        }
    }

    /// <summary>
    /// Fieldless user exception identified only by its repository id.
    /// </summary>
    [Serializable()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/UserLocked:1.0")]
    [ExplicitSerializationOrdered()]
    public class UserLocked : AbstractUserException, IIdlEntity
    {
        
        public UserLocked() : 
                base()
        {
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        protected UserLocked(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
                base(info, context)
        {
        }
    }

    /// <summary>
    /// Fieldless user exception, last of nine with the same shape; each differs from the others
    /// only in name and repository id.
    /// </summary>
    [Serializable()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/IPBlocked:1.0")]
    [ExplicitSerializationOrdered()]
    public class IPBlocked : AbstractUserException, IIdlEntity
    {
        
        public IPBlocked() : 
                base()
        {
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        protected IPBlocked(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
                base(info, context)
        {
        }
    }
}
