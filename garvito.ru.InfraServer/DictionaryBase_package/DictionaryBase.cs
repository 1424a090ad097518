/*
 * Declares the wire-level data shapes for a dictionary service as IIOP.NET mappings of IDL: four
 * string constants that name kinds of entries, and three structs that describe how a component is
 * launched and how services are grouped into packages. Each type carries a RepositoryID, which
 * must match the IDL id the remote peer uses or the ORB cannot pair the type on the other end. The
 * structs are marshalled field by field in the order given by ExplicitSerializationOrderNr, and
 * PackageInfo embeds ServiceInfo values inside a sequence in that same order. None of the types
 * holds behaviour beyond storing values.
 */
namespace garvito.ru.InfraServer.DictionaryBase_package {
    using Ch.Elca.Iiop.Idl;
    using System;
    
    
    #region IDL to C# Mapping for Namespaces
    /// <summary>
    /// USER and the three classes after it map IDL string constants to sealed classes. The private
    /// constructor means no instance can be created, so the value is reached only through the
    /// static ConstVal.
    /// </summary>
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/DictionaryBase/USER:1.0")]
    public sealed class USER : Ch.Elca.Iiop.Idl.IIdlEntity {
        
        /// <summary>
        /// StringValue with WideChar(false) marks the constant as a narrow IDL string rather than a
        /// wide one.
        /// </summary>
        [StringValue()]
        [WideChar(false)]
        public const string ConstVal = "user";
        
        private USER() {
        }
    }
    
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/DictionaryBase/HOST:1.0")]
    public sealed class HOST : Ch.Elca.Iiop.Idl.IIdlEntity {
        
        [StringValue()]
        [WideChar(false)]
        public const string ConstVal = "host";
        
        private HOST() {
        }
    }
    
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/DictionaryBase/EXE:1.0")]
    public sealed class EXE : Ch.Elca.Iiop.Idl.IIdlEntity {
        
        [StringValue()]
        [WideChar(false)]
        public const string ConstVal = "exe";
        
        private EXE() {
        }
    }
    
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/DictionaryBase/DLL:1.0")]
    public sealed class DLL : Ch.Elca.Iiop.Idl.IIdlEntity {
        
        [StringValue()]
        [WideChar(false)]
        public const string ConstVal = "dll";
        
        private DLL() {
        }
    }
    #endregion
    
    #region IDL to C# Mapping for Structures
    /// <summary>
    /// Launch details for one component. All seven fields are narrow strings written in order 0 to
    /// 6, so adding or reordering a field changes the wire layout and must match the IDL on both
    /// sides.
    /// </summary>
    [Serializable()]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/DictionaryBase/ActivationInfo:1.0")]
    [ExplicitSerializationOrdered()]
    public struct ActivationInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
        
        [ExplicitSerializationOrderNr(0)]
        [StringValue()]
        [WideChar(false)]
        public string sExe;
        
        [ExplicitSerializationOrderNr(1)]
        [StringValue()]
        [WideChar(false)]
        public string sArgv;
        
        [ExplicitSerializationOrderNr(2)]
        [StringValue()]
        [WideChar(false)]
        public string sDll;
        
        [ExplicitSerializationOrderNr(3)]
        [StringValue()]
        [WideChar(false)]
        public string sWorkingDirectory;
        
        [ExplicitSerializationOrderNr(4)]
        [StringValue()]
        [WideChar(false)]
        public string sLogonName;
        
        [ExplicitSerializationOrderNr(5)]
        [StringValue()]
        [WideChar(false)]
        public string sLogonPassword;
        
        [ExplicitSerializationOrderNr(6)]
        [StringValue()]
        [WideChar(false)]
        public string sType;
        
        /// <summary>
        /// Copies each argument into the field of the same name, with no checking of nulls or
        /// content.
        /// </summary>
        public ActivationInfo(string sExe, string sArgv, string sDll, string sWorkingDirectory, string sLogonName, string sLogonPassword, string sType) {
            this.sExe = sExe;
            this.sArgv = sArgv;
            this.sDll = sDll;
            this.sWorkingDirectory = sWorkingDirectory;
            this.sLogonName = sLogonName;
            this.sLogonPassword = sLogonPassword;
            this.sType = sType;
        }
    }
    
    /// <summary>
    /// One service entry. sHumanReadableName is WideChar(true), a wide IDL string, while sId stays
    /// narrow, so the two are encoded with different character sets on the wire.
    /// </summary>
    [Serializable()]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/DictionaryBase/ServiceInfo:1.0")]
    [ExplicitSerializationOrdered()]
    public struct ServiceInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
        
        [ExplicitSerializationOrderNr(0)]
        [StringValue()]
        [WideChar(false)]
        public string sId;
        
        [ExplicitSerializationOrderNr(1)]
        [StringValue()]
        [WideChar(true)]
        public string sHumanReadableName;
        
        /// <summary>
        /// IdlSequence maps the byte array to an IDL sequence of octets rather than to a fixed-size
        /// array.
        /// </summary>
        [ExplicitSerializationOrderNr(2)]
        [IdlSequence(((long)(0)))]
        public byte[] theThumbnail;
        
        public ServiceInfo(string sId, string sHumanReadableName, byte[] theThumbnail) {
            this.sId = sId;
            this.sHumanReadableName = sHumanReadableName;
            this.theThumbnail = theThumbnail;
        }
    }
    
    [Serializable()]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/DictionaryBase/PackageInfo:1.0")]
    [ExplicitSerializationOrdered()]
    public struct PackageInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
        
        [ExplicitSerializationOrderNr(0)]
        [StringValue()]
        [WideChar(false)]
        public string sId;
        
        [ExplicitSerializationOrderNr(1)]
        [StringValue()]
        [WideChar(true)]
        public string sFriendlyName;
        
        /// <summary>
        /// Sequence of ServiceInfo values nested inside the package. Each element is marshalled
        /// with ServiceInfo's own field order, so a change to ServiceInfo also changes the layout
        /// of PackageInfo.
        /// </summary>
        [ExplicitSerializationOrderNr(2)]
        [IdlSequence(((long)(0)))]
        public ServiceInfo[] theServices;
        
        [ExplicitSerializationOrderNr(3)]
        [IdlSequence(((long)(0)))]
        public byte[] theThumbnail;
        
        public PackageInfo(string sId, string sFriendlyName, ServiceInfo[] theServices, byte[] theThumbnail) {
            this.sId = sId;
            this.sFriendlyName = sFriendlyName;
            this.theServices = theServices;
            this.theThumbnail = theThumbnail;
        }
    }
    #endregion
}
