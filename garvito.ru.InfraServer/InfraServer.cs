/*
 * Declares three CORBA user exceptions mapped for IIOP.NET. Only Failure carries data, a narrow
 * string reason. Each class pairs GetObjectData with a protected serialization constructor so the
 * exception can round-trip through .NET serialization.
 */
namespace garvito.ru.InfraServer {
    using Ch.Elca.Iiop.Idl;
    using System;
    using System.Runtime.Serialization;
    
    
    #region IDL to C# Mapping for Exceptions
    /// <summary>
    /// InvalidHost and InvalidLangID carry no fields, so a caller can tell them apart only by
    /// exception type and RepositoryID.
    /// </summary>
    [Serializable()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/InvalidHost:1.0")]
    [ExplicitSerializationOrdered()]
    public class InvalidHost : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
        
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
        }
        
        protected InvalidHost(SerializationInfo info, StreamingContext context) : 
                base(info, context) {
        }
        
        public InvalidHost() : 
                base() {
        }
    }
    
    [Serializable()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/Failure:1.0")]
    [ExplicitSerializationOrdered()]
    public class Failure : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
        
        [ExplicitSerializationOrderNr(0)]
        [WideChar(false)]
        [StringValue()]
        public string sReason;
        
        /// <summary>
        /// Stores sReason under the key read back in the protected constructor. Renaming one side
        /// without the other breaks deserialization.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
            info.AddValue("sReason", this.sReason, typeof(string));
        }
        
        /// <summary>
        /// Rebuilds sReason from the same key. GetValue with typeof(string) returns an object that
        /// is then cast back to string.
        /// </summary>
        protected Failure(SerializationInfo info, StreamingContext context) : 
                base(info, context) {
            this.sReason = ((string)(info.GetValue("sReason", typeof(string))));
        }
        
        /// <summary>
        /// The parameterless constructor leaves sReason null until the raiser assigns it.
        /// </summary>
        public Failure() : 
                base() {
        }
    }
    
    [Serializable()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/InvalidLangID:1.0")]
    [ExplicitSerializationOrdered()]
    public class InvalidLangID : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
        
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
        }
        
        protected InvalidLangID(SerializationInfo info, StreamingContext context) : 
                base(info, context) {
        }
        
        public InvalidLangID() : 
                base() {
        }
    }
    #endregion
}
