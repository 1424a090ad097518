/*
 * Declares configuration and revision records exchanged over IIOP as mappings of IDL structs, plus
 * one user exception with no fields, InvalidRevisionInfo. Smaller structs are built into larger
 * ones: TagInfo embeds a RevisionInfo, and MetaConfig gathers dependency names, a startup type, a
 * launcher id, log streams, a FriendlyName and licensed features into one value. Every struct is
 * marshalled in the order of its ExplicitSerializationOrderNr values, nested structs included, so
 * any change must mirror the IDL on both ends. OfferInfo pairs an offer name and interface with
 * CosTrading properties.
 */
namespace garvito.ru.InfraServer {
    using Ch.Elca.Iiop.Idl;
    using System;
    
    
    #region IDL to C# Mapping for Structures
    [Serializable()]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/RevisionInfo:1.0")]
    [ExplicitSerializationOrdered()]
    public struct RevisionInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
        
        /// <summary>
        /// nRevision is an IDL long, which maps to a 32-bit int in C#.
        /// </summary>
        [ExplicitSerializationOrderNr(0)]
        public int nRevision;
        
        [ExplicitSerializationOrderNr(1)]
        [StringValue()]
        [WideChar(false)]
        public string sTimestamp;
        
        /// <summary>
        /// Stores both values as given. The timestamp stays a plain narrow string, and nothing here
        /// parses or checks its format.
        /// </summary>
        public RevisionInfo(int nRevision, string sTimestamp) {
            this.nRevision = nRevision;
            this.sTimestamp = sTimestamp;
        }
    }
    #endregion
    
    #region IDL to C# Mapping for Exceptions
    /// <summary>
    /// Carries no fields, so GetObjectData and the serialization constructor only forward to the
    /// base class. The exception is told apart from others by its type and RepositoryID alone.
    /// </summary>
    [Serializable()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/InvalidRevisionInfo:1.0")]
    [ExplicitSerializationOrdered()]
    public class InvalidRevisionInfo : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
        
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
            base.GetObjectData(info, context);
        }
        
        protected InvalidRevisionInfo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
                base(info, context) {
        }
        
        public InvalidRevisionInfo() : 
                base() {
        }
    }
    #endregion
    
    #region IDL to C# Mapping for Structures
    [Serializable()]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/TagInfo:1.0")]
    [ExplicitSerializationOrdered()]
    public struct TagInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
        
        [ExplicitSerializationOrderNr(0)]
        [StringValue()]
        [WideChar(false)]
        public string sTagName;
        
        /// <summary>
        /// A nested struct marshalled inline at this position, using RevisionInfo's own field
        /// order: nRevision first, then sTimestamp.
        /// </summary>
        [ExplicitSerializationOrderNr(1)]
        public RevisionInfo theRevisionInfo;
        
        public TagInfo(string sTagName, RevisionInfo theRevisionInfo) {
            this.sTagName = sTagName;
            this.theRevisionInfo = theRevisionInfo;
        }
    }
    
    [Serializable()]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/LogStreamInfo:1.0")]
    [ExplicitSerializationOrdered()]
    public struct LogStreamInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
        
        /// <summary>
        /// nLogLevel is a 32-bit int, and this struct places no range on it.
        /// </summary>
        [ExplicitSerializationOrderNr(0)]
        public int nLogLevel;
        
        [ExplicitSerializationOrderNr(1)]
        [StringValue()]
        [WideChar(false)]
        public string sFileName;
        
        public LogStreamInfo(int nLogLevel, string sFileName) {
            this.nLogLevel = nLogLevel;
            this.sFileName = sFileName;
        }
    }
    
    [Serializable()]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/FriendlyName:1.0")]
    [ExplicitSerializationOrdered()]
    public struct FriendlyName : Ch.Elca.Iiop.Idl.IIdlEntity {
        
        /// <summary>
        /// Both forms are wide strings (WideChar(true)), unlike the narrow identifiers in the other
        /// structs, so they are encoded with the wide character set.
        /// </summary>
        [ExplicitSerializationOrderNr(0)]
        [StringValue()]
        [WideChar(true)]
        public string ShortForm;
        
        [ExplicitSerializationOrderNr(1)]
        [StringValue()]
        [WideChar(true)]
        public string LongForm;
        
        public FriendlyName(string ShortForm, string LongForm) {
            this.ShortForm = ShortForm;
            this.LongForm = LongForm;
        }
    }
    
    [Serializable()]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SLicensedFeature:1.0")]
    [ExplicitSerializationOrdered()]
    public struct SLicensedFeature : Ch.Elca.Iiop.Idl.IIdlEntity {
        
        [ExplicitSerializationOrderNr(0)]
        [StringValue()]
        [WideChar(false)]
        public string Name;
        
        [ExplicitSerializationOrderNr(1)]
        public int Count;
        
        /// <summary>
        /// Name is a narrow string and Count a 32-bit int. Both are stored unchecked, so a negative
        /// Count passes through as given.
        /// </summary>
        public SLicensedFeature(string Name, int Count) {
            this.Name = Name;
            this.Count = Count;
        }
    }
    #endregion
    
    #region IDL to C# Mapping for Structures
    [Serializable()]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/MetaConfig:1.0")]
    [ExplicitSerializationOrdered()]
    public struct MetaConfig : Ch.Elca.Iiop.Idl.IIdlEntity {
        
        /// <summary>
        /// A sequence of sequences of NameComponent. Each inner array is one CosNaming name, a path
        /// of components, and the outer array lists those names. The two IdlSequence attributes
        /// describe the outer and the inner level.
        /// </summary>
        [ExplicitSerializationOrderNr(0)]
        [IdlSequence(((long)(0)))]
        [IdlSequence(((long)(1)))]
        public omg.org.CosNaming.NameComponent[][] theDependencies;
        
        [ExplicitSerializationOrderNr(1)]
        public StartupType eStartupType;
        
        [ExplicitSerializationOrderNr(2)]
        [StringValue()]
        [WideChar(false)]
        public string sLauncherID;
        
        [ExplicitSerializationOrderNr(3)]
        public int nLogInheritance;
        
        /// <summary>
        /// Sequence of LogStreamInfo records, each marshalled as nLogLevel then sFileName.
        /// </summary>
        [ExplicitSerializationOrderNr(4)]
        [IdlSequence(((long)(0)))]
        public LogStreamInfo[] theLogStreams;
        
        [ExplicitSerializationOrderNr(5)]
        public FriendlyName name;
        
        [ExplicitSerializationOrderNr(6)]
        [IdlSequence(((long)(0)))]
        public SLicensedFeature[] licensedFeatures;
        
        /// <summary>
        /// Stores every argument as given. Arrays are kept by reference, so later changes to an
        /// array passed in show through this struct.
        /// </summary>
        public MetaConfig(omg.org.CosNaming.NameComponent[][] theDependencies, StartupType eStartupType, string sLauncherID, int nLogInheritance, LogStreamInfo[] theLogStreams, FriendlyName name, SLicensedFeature[] licensedFeatures) {
            this.theDependencies = theDependencies;
            this.eStartupType = eStartupType;
            this.sLauncherID = sLauncherID;
            this.nLogInheritance = nLogInheritance;
            this.theLogStreams = theLogStreams;
            this.name = name;
            this.licensedFeatures = licensedFeatures;
        }
    }
    
    [Serializable()]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/OfferInfo:1.0")]
    [ExplicitSerializationOrdered()]
    public struct OfferInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
        
        [ExplicitSerializationOrderNr(0)]
        [StringValue()]
        [WideChar(false)]
        public string offerName;
        
        [ExplicitSerializationOrderNr(1)]
        [StringValue()]
        [WideChar(false)]
        public string offerInterface;
        
        /// <summary>
        /// CosTrading property list, where each _Property is a name and value pair from the OMG
        /// trading service.
        /// </summary>
        [ExplicitSerializationOrderNr(2)]
        [IdlSequence(((long)(0)))]
        public omg.org.CosTrading._Property[] props;
        
        public OfferInfo(string offerName, string offerInterface, omg.org.CosTrading._Property[] props) {
            this.offerName = offerName;
            this.offerInterface = offerInterface;
            this.props = props;
        }
    }
    #endregion
}
