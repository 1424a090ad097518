/*
 * Defines two payloads for the dictionary interface as IIOP.NET mappings: InvalidInfo, a CORBA
 * user exception carrying an object id and a message, and STradingTypeInfo, which names a type
 * along with its supertypes. The exception supports .NET serialization through a GetObjectData
 * method and a constructor that use the same keys.
 */
namespace garvito.ru.InfraServer.Dictionary_package {
    using Ch.Elca.Iiop.Idl;
    using System;
    using System.Runtime.Serialization;
    
    
    #region IDL to C# Mapping for Exceptions
    [Serializable()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/Dictionary/InvalidInfo:1.0")]
    [ExplicitSerializationOrdered()]
    public class InvalidInfo : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
        
        [ExplicitSerializationOrderNr(0)]
        [StringValue()]
        [WideChar(false)]
        public string sObjectID;
        
        [ExplicitSerializationOrderNr(1)]
        [StringValue()]
        [WideChar(false)]
        public string sMessage;
        
        /// <summary>
        /// Adds the two fields after the base data. The keys must stay identical to those read in
        /// the protected constructor, or deserialization loses the values.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
            info.AddValue("sObjectID", this.sObjectID, typeof(string));
            info.AddValue("sMessage", this.sMessage, typeof(string));
        }
        
        protected InvalidInfo(SerializationInfo info, StreamingContext context) : 
                base(info, context) {
            // Reads back with the same keys and casts to string, restoring exactly what
            // GetObjectData stored.
            this.sObjectID = ((string)(info.GetValue("sObjectID", typeof(string))));
            this.sMessage = ((string)(info.GetValue("sMessage", typeof(string))));
        }
        
        public InvalidInfo() : 
                base() {
        }
    }
    #endregion
    
    #region IDL to C# Mapping for Structures
    [Serializable()]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/Dictionary/STradingTypeInfo:1.0")]
    [ExplicitSerializationOrdered()]
    public struct STradingTypeInfo : Ch.Elca.Iiop.Idl.IIdlEntity {
        
        [ExplicitSerializationOrderNr(0)]
        [StringValue()]
        [WideChar(false)]
        public string TypeName;
        
        /// <summary>
        /// Nested IdlSequence, StringValue and WideChar attributes make this a sequence of narrow
        /// strings; the string attributes apply to each element.
        /// </summary>
        [ExplicitSerializationOrderNr(1)]
        [IdlSequence(((long)(0)))]
        [StringValue()]
        [WideChar(false)]
        public string[] SuperTypes;
        
        public STradingTypeInfo(string TypeName, string[] SuperTypes) {
            this.TypeName = TypeName;
            this.SuperTypes = SuperTypes;
        }
    }
    #endregion
}
