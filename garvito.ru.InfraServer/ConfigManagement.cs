/*
 * Declares the CORBA data types of a configuration service for IIOP.NET: two user exceptions, a
 * set of IDL structs, and int constants that map IDL constants. Each type carries a repository ID,
 * and the ORB uses that ID to match the type to the one the remote peer sends or expects. The
 * IIOP.NET attributes on each struct field set how it goes on the wire: its position, whether a
 * string is narrow or wide, and whether an array is an IDL sequence. SConfigPacket gathers the
 * main configuration bytes, the meta settings and two offer lists. SChangeSet groups packets,
 * SCommitResult reports changed packets, and SRevisionInfo links revisions through its parents.
 */
using System;
using System.Runtime.Serialization;

namespace garvito.ru.InfraServer {

    /// <summary>
    /// CORBA user exception whose only payload is Reason. The RepositoryID must stay equal to the
    /// ID the remote side raises, or the ORB cannot map a received exception to this class.
    /// </summary>
    [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/InvalidName:1.0")]
    [Serializable]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    public class InvalidName : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
        /// <summary>
        /// Reason is the first and only marshalled member. WideChar(false) sends it as a narrow IDL
        /// string. When an instance is made with the parameterless constructor, Reason stays null
        /// until the caller sets it.
        /// </summary>
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
        [Ch.Elca.Iiop.Idl.WideChar(false)]
        [Ch.Elca.Iiop.Idl.StringValue()]
        public string Reason;

        /// <summary>
        /// Writes the base exception state first and then Reason under the key "Reason". The key
        /// must stay identical to the one read in the protected constructor, because
        /// SerializationInfo.GetValue throws when a key is missing.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, 
                                           StreamingContext context) {
            base.GetObjectData(info, context);               
            info.AddValue("Reason", Reason, typeof(string));
        }

        /// <summary>
        /// .NET serialization calls this constructor to rebuild the exception. It restores the base
        /// state, then reads Reason back under the same key that GetObjectData wrote, casting the
        /// stored object to string.
        /// </summary>
        protected InvalidName(SerializationInfo info, 
                            StreamingContext context) 
            : base(info, context) {
            Reason = (string)info.GetValue("Reason", typeof(string));
        }

        /// <summary>
        /// Leaves Reason null. Set the field before throwing if the peer should receive a reason.
        /// </summary>
        public InvalidName() 
            : base() {
        }

    }

    /// <summary>
    /// User exception with no data members: only its type and repository ID tell the receiver what
    /// went wrong.
    /// </summary>
    [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/InvalidObjectID:1.0")]
    [Serializable]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    public class InvalidObjectID : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
        /// <summary>
        /// Only forwards to the base. Any field added to this exception must be written here and
        /// read back in the protected constructor, the way InvalidName handles Reason.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, 
                                           StreamingContext context) {
            base.GetObjectData(info, context);               
        }

        /// <summary>
        /// Deserialization constructor that restores only the base exception state, since the class
        /// adds no fields.
        /// </summary>
        protected InvalidObjectID(SerializationInfo info, 
                            StreamingContext context) 
            : base(info, context) {
        }

        public InvalidObjectID() 
            : base() {
        }

    }

    namespace _New {
        /// <summary>
        /// IDL struct holding a name, an interface name and a property sequence. LayoutKind.Auto
        /// lets the runtime arrange the fields in memory freely, so the wire order comes only from
        /// the ExplicitSerializationOrderNr values 0 to 2. Renumbering or reordering those values
        /// changes the marshalled layout, and the layout must match the peer's IDL.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/SOffer:1.0")]
        [Serializable()]
        [Ch.Elca.Iiop.Idl.IdlStruct()]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Auto)]
        public struct SOffer : Ch.Elca.Iiop.Idl.IIdlEntity {
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string Name;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string InterfaceName;
            /// <summary>
            /// Unbounded sequence of _Property values. A null array and an empty array are distinct
            /// values in .NET.
            /// </summary>
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
            [Ch.Elca.Iiop.Idl.IdlSequence(0)]
            public omg.org.CosTrading._Property[] Properties;

            /// <summary>
            /// Stores the references as given. The Properties array is not cloned, so later changes
            /// to the caller's array show through in this struct and in every copy of it.
            /// </summary>
            public SOffer(string Name, string InterfaceName, 
                          omg.org.CosTrading._Property[] Properties) {
                this.Name = Name;
                this.InterfaceName = InterfaceName;
                this.Properties = Properties;
            }

        }

        /// <summary>
        /// Pairs an int Level with a narrow-string FileName. No range is enforced on Level here, so
        /// any 32-bit value is carried as is.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/SLogStream:1.0")]
        [Serializable()]
        [Ch.Elca.Iiop.Idl.IdlStruct()]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Auto)]
        public struct SLogStream : Ch.Elca.Iiop.Idl.IIdlEntity {
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
            public int Level;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string FileName;

            public SLogStream(int Level, 
                              string FileName) {
                this.Level = Level;
                this.FileName = FileName;
            }

        }

        /// <summary>
        /// Both members have WideChar(true), so they are marshalled as IDL wstring. Most other
        /// strings in this namespace go as narrow strings. Flipping the flag changes the IDL type
        /// and breaks agreement with the peer.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/SFriendlyName:1.0")]
        [Serializable()]
        [Ch.Elca.Iiop.Idl.IdlStruct()]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Auto)]
        public struct SFriendlyName : Ch.Elca.Iiop.Idl.IIdlEntity {
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
            [Ch.Elca.Iiop.Idl.WideChar(true)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string ShortForm;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
            [Ch.Elca.Iiop.Idl.WideChar(true)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string LongForm;

            public SFriendlyName(string ShortForm, 
                                 string LongForm) {
                this.ShortForm = ShortForm;
                this.LongForm = LongForm;
            }

        }

        /// <summary>
        /// Name plus an int Count. Nothing here checks the count, so zero or negative values pass
        /// through unchanged.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/SLicensedFeature:1.0")]
        [Serializable()]
        [Ch.Elca.Iiop.Idl.IdlStruct()]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Auto)]
        public struct SLicensedFeature : Ch.Elca.Iiop.Idl.IIdlEntity {
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string Name;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
            public int Count;

            public SLicensedFeature(string Name, 
                                    int Count) {
                this.Name = Name;
                this.Count = Count;
            }

        }

        /// <summary>
        /// Four narrow strings in wire order roleId, operationId, facility, restrictions. The
        /// constructor takes them in that same order, so positional calls must follow it. The
        /// lower-case member names are used exactly as declared.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/SPermission:1.0")]
        [Serializable()]
        [Ch.Elca.Iiop.Idl.IdlStruct()]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Auto)]
        public struct SPermission : Ch.Elca.Iiop.Idl.IIdlEntity {
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string roleId;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string operationId;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string facility;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string restrictions;

            public SPermission(string roleId, 
                               string operationId, 
                               string facility, 
                               string restrictions) {
                this.roleId = roleId;
                this.operationId = operationId;
                this.facility = facility;
                this.restrictions = restrictions;
            }

        }

        /// <summary>
        /// Id and Version are both strings. Here a version is text, unlike SMetaConfig.Version,
        /// which is an int.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/SVersionedTemplate:1.0")]
        [Serializable()]
        [Ch.Elca.Iiop.Idl.IdlStruct()]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Auto)]
        public struct SVersionedTemplate : Ch.Elca.Iiop.Idl.IIdlEntity {
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string Id;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string Version;

            public SVersionedTemplate(string Id, 
                                      string Version) {
                this.Id = Id;
                this.Version = Version;
            }

        }

        /// <summary>
        /// Lists assigned templates as bare string identifiers, together with a Guid string.
        /// STemplateAppliedInfo, below, uses SVersionedTemplate entries instead, so an applied
        /// template also records its version.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/STemplateAssignedInfo:1.0")]
        [Serializable()]
        [Ch.Elca.Iiop.Idl.IdlStruct()]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Auto)]
        public struct STemplateAssignedInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
            /// <summary>
            /// The string attributes and IdlSequence(0) together describe an unbounded sequence of
            /// narrow strings.
            /// </summary>
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            [Ch.Elca.Iiop.Idl.IdlSequence(0)]
            public string[] Templates;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string Guid;

            public STemplateAssignedInfo(string[] Templates, 
                                         string Guid) {
                this.Templates = Templates;
                this.Guid = Guid;
            }

        }

        /// <summary>
        /// Same shape as STemplateAssignedInfo, with position 0 holding SVersionedTemplate pairs
        /// rather than plain strings.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/STemplateAppliedInfo:1.0")]
        [Serializable()]
        [Ch.Elca.Iiop.Idl.IdlStruct()]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Auto)]
        public struct STemplateAppliedInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
            [Ch.Elca.Iiop.Idl.IdlSequence(0)]
            public SVersionedTemplate[] Templates;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string Guid;

            public STemplateAppliedInfo(SVersionedTemplate[] Templates, 
                                        string Guid) {
                this.Templates = Templates;
                this.Guid = Guid;
            }

        }

        /// <summary>
        /// Nests both template structs by value, so both are always marshalled.
        /// default(STemplateInfo) holds two structs whose arrays and strings are null.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/STemplateInfo:1.0")]
        [Serializable()]
        [Ch.Elca.Iiop.Idl.IdlStruct()]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Auto)]
        public struct STemplateInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
            public STemplateAssignedInfo Assigned;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
            public STemplateAppliedInfo Applied;

            public STemplateInfo(STemplateAssignedInfo Assigned, 
                                 STemplateAppliedInfo Applied) {
                this.Assigned = Assigned;
                this.Applied = Applied;
            }

        }

        /// <summary>
        /// Meta settings of a configuration, made of eleven members numbered 0 to 10. The
        /// constructor takes every member in that wire order, so adding a member means a new order
        /// number, a new parameter and a new assignment.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/SMetaConfig:1.0")]
        [Serializable()]
        [Ch.Elca.Iiop.Idl.IdlStruct()]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Auto)]
        public struct SMetaConfig : Ch.Elca.Iiop.Idl.IIdlEntity {
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
            public EStartupType StartupType;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string LauncherId;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
            public SFriendlyName FriendlyName;
            /// <summary>
            /// Each inner array is one CosNaming name, a sequence of NameComponent, so the field is
            /// a sequence of names. The two IdlSequence attributes describe both nesting levels of
            /// the array of arrays.
            /// </summary>
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]
            [Ch.Elca.Iiop.Idl.IdlSequence(1)]
            [Ch.Elca.Iiop.Idl.IdlSequence(0)]
            public omg.org.CosNaming.NameComponent[][] Dependencies;
            /// <summary>
            /// Plain int with no range check here. LogStreams follows as an unbounded sequence of
            /// SLogStream entries.
            /// </summary>
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(4)]
            public int LogInheritance;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(5)]
            [Ch.Elca.Iiop.Idl.IdlSequence(0)]
            public SLogStream[] LogStreams;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(6)]
            [Ch.Elca.Iiop.Idl.IdlSequence(0)]
            public SLicensedFeature[] LicensedFeatures;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(7)]
            [Ch.Elca.Iiop.Idl.IdlSequence(0)]
            public SPermission[] AccessControlList;
            /// <summary>
            /// Unbounded sequence of narrow strings, where each element is one group entry.
            /// </summary>
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(8)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            [Ch.Elca.Iiop.Idl.IdlSequence(0)]
            public string[] GroupMembershipList;
            /// <summary>
            /// Integer version of the meta settings. It is separate from SPacketVersion, which is a
            /// string wrapper.
            /// </summary>
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(9)]
            public int Version;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(10)]
            public STemplateInfo Template;

            /// <summary>
            /// Assigns all eleven members. The arrays are stored by reference, so the struct shares
            /// them with the caller.
            /// </summary>
            public SMetaConfig(EStartupType StartupType, 
                               string LauncherId, 
                               SFriendlyName FriendlyName, 
                               omg.org.CosNaming.NameComponent[][] Dependencies, 
                               int LogInheritance, 
                               SLogStream[] LogStreams, 
                               SLicensedFeature[] LicensedFeatures, 
                               SPermission[] AccessControlList, 
                               string[] GroupMembershipList, 
                               int Version, 
                               STemplateInfo Template) {
                this.StartupType = StartupType;
                this.LauncherId = LauncherId;
                this.FriendlyName = FriendlyName;
                this.Dependencies = Dependencies;
                this.LogInheritance = LogInheritance;
                this.LogStreams = LogStreams;
                this.LicensedFeatures = LicensedFeatures;
                this.AccessControlList = AccessControlList;
                this.GroupMembershipList = GroupMembershipList;
                this.Version = Version;
                this.Template = Template;
            }

        }

        /// <summary>
        /// An IDL constant mapped to a sealed class that holds only ConstVal. The private
        /// constructor prevents instances, and callers read CONF_NONE.ConstVal. The nonzero CONF
        /// values 1, 2, 4 and 8 are distinct single bits.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/CONF_NONE:1.0")]
        public sealed class CONF_NONE : Ch.Elca.Iiop.Idl.IIdlEntity {
            public const int ConstVal = 0;
            CONF_NONE() {
            }
        }

        /// <summary>
        /// Value 1, the lowest bit of the CONF group.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/CONF_MAIN:1.0")]
        public sealed class CONF_MAIN : Ch.Elca.Iiop.Idl.IIdlEntity {
            public const int ConstVal = 1;
            CONF_MAIN() {
            }
        }

        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/CONF_META:1.0")]
        public sealed class CONF_META : Ch.Elca.Iiop.Idl.IIdlEntity {
            public const int ConstVal = 2;
            CONF_META() {
            }
        }

        /// <summary>
        /// Value 4, the third bit. Test it with (mask &amp; CONF_OFFERS.ConstVal) != 0. For
        /// example, mask 5 = 1 | 4 has this bit and the CONF_MAIN bit, but not CONF_META.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/CONF_OFFERS:1.0")]
        public sealed class CONF_OFFERS : Ch.Elca.Iiop.Idl.IIdlEntity {
            public const int ConstVal = 4;
            CONF_OFFERS() {
            }
        }

        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/CONF_META_OFFERS:1.0")]
        public sealed class CONF_META_OFFERS : Ch.Elca.Iiop.Idl.IIdlEntity {
            public const int ConstVal = 8;
            CONF_META_OFFERS() {
            }
        }

        /// <summary>
        /// 15 = 1 | 2 | 4 | 8, so it has the bit of every other nonzero constant set. Because
        /// CONF_NONE is 0, ANDing with it always yields 0, so test for it with equality rather than
        /// a bit test.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/CONF_ALL:1.0")]
        public sealed class CONF_ALL : Ch.Elca.Iiop.Idl.IIdlEntity {
            public const int ConstVal = 15;
            CONF_ALL() {
            }
        }

        /// <summary>
        /// A string Id paired with an int Number. SCommitResult.RepoRevision and
        /// SRevisionInfo.IdSet both use this pair.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/SIdSet:1.0")]
        [Serializable()]
        [Ch.Elca.Iiop.Idl.IdlStruct()]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Auto)]
        public struct SIdSet : Ch.Elca.Iiop.Idl.IIdlEntity {
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string Id;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
            public int Number;

            public SIdSet(string Id, 
                          int Number) {
                this.Id = Id;
                this.Number = Number;
            }

        }

        /// <summary>
        /// ContentType and Charset are strings carried alongside the raw Data bytes. Nothing here
        /// parses or converts the bytes.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/SMainConfig:1.0")]
        [Serializable()]
        [Ch.Elca.Iiop.Idl.IdlStruct()]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Auto)]
        public struct SMainConfig : Ch.Elca.Iiop.Idl.IIdlEntity {
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string ContentType;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string Charset;
            /// <summary>
            /// Marshalled as an unbounded sequence of octets. A large configuration therefore
            /// travels in a single message.
            /// </summary>
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
            [Ch.Elca.Iiop.Idl.IdlSequence(0)]
            public byte[] Data;

            public SMainConfig(string ContentType, 
                               string Charset, 
                               byte[] Data) {
                this.ContentType = ContentType;
                this.Charset = Charset;
                this.Data = Data;
            }

        }

        /// <summary>
        /// Wraps a single narrow string Id in its own struct type. SConfigPacket and
        /// SConfigPacketInfo both use it at position 0.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/SPacketVersion:1.0")]
        [Serializable()]
        [Ch.Elca.Iiop.Idl.IdlStruct()]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Auto)]
        public struct SPacketVersion : Ch.Elca.Iiop.Idl.IIdlEntity {
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string Id;

            public SPacketVersion(string Id) {
                this.Id = Id;
            }

        }

        /// <summary>
        /// One configuration packet: version, service name, an int mask, main configuration, meta
        /// settings and two offer lists. Main and Meta are value members, so they are always
        /// marshalled in full, even when their contents are default or empty.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/SConfigPacket:1.0")]
        [Serializable()]
        [Ch.Elca.Iiop.Idl.IdlStruct()]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Auto)]
        public struct SConfigPacket : Ch.Elca.Iiop.Idl.IIdlEntity {
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
            public SPacketVersion Version;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
            [Ch.Elca.Iiop.Idl.IdlSequence(0)]
            public omg.org.CosNaming.NameComponent[] ServiceName;
            /// <summary>
            /// Plain int with no check against the CONF constants in this code.
            /// </summary>
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
            public int Mask;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]
            public SMainConfig Main;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(4)]
            public SMetaConfig Meta;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(5)]
            [Ch.Elca.Iiop.Idl.IdlSequence(0)]
            public SOffer[] Offers;
            /// <summary>
            /// Same element type as Offers, kept in a separate sequence at position 6.
            /// </summary>
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(6)]
            [Ch.Elca.Iiop.Idl.IdlSequence(0)]
            public SOffer[] MetaOffers;

            public SConfigPacket(SPacketVersion Version, 
                                 omg.org.CosNaming.NameComponent[] ServiceName, 
                                 int Mask, 
                                 SMainConfig Main, 
                                 SMetaConfig Meta, 
                                 SOffer[] Offers, 
                                 SOffer[] MetaOffers) {
                this.Version = Version;
                this.ServiceName = ServiceName;
                this.Mask = Mask;
                this.Main = Main;
                this.Meta = Meta;
                this.Offers = Offers;
                this.MetaOffers = MetaOffers;
            }

        }

        /// <summary>
        /// Holds the first two members of SConfigPacket with the same types and order numbers. A
        /// packet's Version and ServiceName can therefore be copied into one directly, without
        /// sending Main, Meta or the offers.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/SConfigPacketInfo:1.0")]
        [Serializable()]
        [Ch.Elca.Iiop.Idl.IdlStruct()]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Auto)]
        public struct SConfigPacketInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
            public SPacketVersion Version;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
            [Ch.Elca.Iiop.Idl.IdlSequence(0)]
            public omg.org.CosNaming.NameComponent[] ServiceName;

            public SConfigPacketInfo(SPacketVersion Version, 
                                     omg.org.CosNaming.NameComponent[] ServiceName) {
                this.Version = Version;
                this.ServiceName = ServiceName;
            }

        }

        /// <summary>
        /// Commit outcome: a deferred flag, the repository revision as an SIdSet, and the changed
        /// packets described only by version and service name.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/SCommitResult:1.0")]
        [Serializable()]
        [Ch.Elca.Iiop.Idl.IdlStruct()]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Auto)]
        public struct SCommitResult : Ch.Elca.Iiop.Idl.IIdlEntity {
            /// <summary>
            /// Marshalled as an IDL boolean.
            /// </summary>
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
            public bool IsSyncDeferred;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
            public SIdSet RepoRevision;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
            [Ch.Elca.Iiop.Idl.IdlSequence(0)]
            public SConfigPacketInfo[] ChangedPackets;

            public SCommitResult(bool IsSyncDeferred, 
                                 SIdSet RepoRevision, 
                                 SConfigPacketInfo[] ChangedPackets) {
                this.IsSyncDeferred = IsSyncDeferred;
                this.RepoRevision = RepoRevision;
                this.ChangedPackets = ChangedPackets;
            }

        }

        /// <summary>
        /// Pairs a narrow-string Tag with a narrow-string Id.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/STagRevisionPair:1.0")]
        [Serializable()]
        [Ch.Elca.Iiop.Idl.IdlStruct()]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Auto)]
        public struct STagRevisionPair : Ch.Elca.Iiop.Idl.IIdlEntity {
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string Tag;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string Id;

            public STagRevisionPair(string Tag, 
                                    string Id) {
                this.Tag = Tag;
                this.Id = Id;
            }

        }

        /// <summary>
        /// Revision record that refers to itself through Parents. This compiles only because
        /// Parents is an array, which is a reference type; a plain SRevisionInfo field would make a
        /// struct layout cycle. Each parent carries its own Parents, so the nesting depth on the
        /// wire follows the depth of ancestry that is filled in.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/SRevisionInfo:1.0")]
        [Serializable()]
        [Ch.Elca.Iiop.Idl.IdlStruct()]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Auto)]
        public struct SRevisionInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
            public SIdSet IdSet;
            /// <summary>
            /// Comment is a wide string. Timestamp is a narrow string, and no format is enforced on
            /// it here.
            /// </summary>
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
            [Ch.Elca.Iiop.Idl.WideChar(true)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string Comment;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            public string Timestamp;
            /// <summary>
            /// Unbounded sequence of narrow tag strings.
            /// </summary>
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]
            [Ch.Elca.Iiop.Idl.WideChar(false)]
            [Ch.Elca.Iiop.Idl.StringValue()]
            [Ch.Elca.Iiop.Idl.IdlSequence(0)]
            public string[] Tags;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(4)]
            [Ch.Elca.Iiop.Idl.IdlSequence(0)]
            public SRevisionInfo[] Parents;

            public SRevisionInfo(SIdSet IdSet, 
                                 string Comment, 
                                 string Timestamp, 
                                 string[] Tags, 
                                 SRevisionInfo[] Parents) {
                this.IdSet = IdSet;
                this.Comment = Comment;
                this.Timestamp = Timestamp;
                this.Tags = Tags;
                this.Parents = Parents;
            }

        }

        /// <summary>
        /// Groups packets into created, modified and removed sequences. Removed entries are full
        /// SConfigPacket values rather than SConfigPacketInfo, so every packet carries its main
        /// bytes and meta settings.
        /// </summary>
        [Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/New/SChangeSet:1.0")]
        [Serializable()]
        [Ch.Elca.Iiop.Idl.IdlStruct()]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Auto)]
        public struct SChangeSet : Ch.Elca.Iiop.Idl.IIdlEntity {
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
            [Ch.Elca.Iiop.Idl.IdlSequence(0)]
            public SConfigPacket[] Created;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
            [Ch.Elca.Iiop.Idl.IdlSequence(0)]
            public SConfigPacket[] Modified;
            [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
            [Ch.Elca.Iiop.Idl.IdlSequence(0)]
            public SConfigPacket[] Removed;

            /// <summary>
            /// Stores the three array references as given. Each of them may be null or empty
            /// independently of the others.
            /// </summary>
            public SChangeSet(SConfigPacket[] Created, 
                              SConfigPacket[] Modified, 
                              SConfigPacket[] Removed) {
                this.Created = Created;
                this.Modified = Modified;
                this.Removed = Removed;
            }

        }

    }

        
}
