/*
 * Declares value types for structured configuration, mapped from IDL for IIOP.NET. They cover a
 * category description, a typed parameter whose Value is a wide string, and, in the nested Limits
 * namespace, interval and annotated-value pairs. Each annotated type pairs a value with a
 * wide-string description, and each interval type holds a low and a high bound. As in the other
 * files, fields are marshalled in the order set by ExplicitSerializationOrderNr, and the
 * RepositoryID strings follow the IDL module nesting, so Limits types carry ids under
 * StructuredConfig/Limits.
 */
namespace garvito.ru.InfraServer.StructuredConfig {
    using Ch.Elca.Iiop.Idl;
    using System;
    
    
    #region IDL to C# Mapping for Structures
    [Serializable()]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/StructuredConfig/CategoryDesc:1.0")]
    [ExplicitSerializationOrdered()]
    public struct CategoryDesc : Ch.Elca.Iiop.Idl.IIdlEntity {
        
        /// <summary>
        /// category_name is a narrow string, while friendly_name and description are wide strings,
        /// so the two kinds use different encodings on the wire.
        /// </summary>
        [ExplicitSerializationOrderNr(0)]
        [StringValue()]
        [WideChar(false)]
        public string category_name;
        
        [ExplicitSerializationOrderNr(1)]
        [StringValue()]
        [WideChar(true)]
        public string friendly_name;
        
        [ExplicitSerializationOrderNr(2)]
        [StringValue()]
        [WideChar(true)]
        public string description;
        
        public CategoryDesc(string category_name, string friendly_name, string description) {
            this.category_name = category_name;
            this.friendly_name = friendly_name;
            this.description = description;
        }
    }
    
    [Serializable()]
    [IdlStruct()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/StructuredConfig/DrarerexParam:1.0")]
    [ExplicitSerializationOrdered()]
    public struct DrarerexParam : Ch.Elca.Iiop.Idl.IIdlEntity {
        
        /// <summary>
        /// Type is narrow and Value is wide. Nothing here checks that Value fits the named Type.
        /// </summary>
        [ExplicitSerializationOrderNr(0)]
        [StringValue()]
        [WideChar(false)]
        public string Type;
        
        [ExplicitSerializationOrderNr(1)]
        [StringValue()]
        [WideChar(true)]
        public string Value;
        
        public DrarerexParam(string Type, string Value) {
            this.Type = Type;
            this.Value = Value;
        }
    }
    #endregion
    
    namespace Limits {
        using Ch.Elca.Iiop.Idl;
        using System;
        
        
        #region IDL to C# Mapping for Structures
        [Serializable()]
        [IdlStruct()]
        [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/StructuredConfig/Limits/IntervalLong:1.0")]
        [ExplicitSerializationOrdered()]
        public struct IntervalLong : Ch.Elca.Iiop.Idl.IIdlEntity {
            
            /// <summary>
            /// low and high are stored exactly as given. No code enforces that low is at most high.
            /// </summary>
            [ExplicitSerializationOrderNr(0)]
            public int low;
            
            [ExplicitSerializationOrderNr(1)]
            public int high;
            
            public IntervalLong(int low, int high) {
                this.low = low;
                this.high = high;
            }
        }
        
        [Serializable()]
        [IdlStruct()]
        [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/StructuredConfig/Limits/IntervalDouble:1.0")]
        [ExplicitSerializationOrdered()]
        public struct IntervalDouble : Ch.Elca.Iiop.Idl.IIdlEntity {
            
            /// <summary>
            /// Two int bounds with the same layout as IntervalLong, marshalled low first and then
            /// high.
            /// </summary>
            [ExplicitSerializationOrderNr(0)]
            public int low;
            
            [ExplicitSerializationOrderNr(1)]
            public int high;
            
            public IntervalDouble(int low, int high) {
                this.low = low;
                this.high = high;
            }
        }
        
        [Serializable()]
        [IdlStruct()]
        [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/StructuredConfig/Limits/AnnotatedLong:1.0")]
        [ExplicitSerializationOrdered()]
        public struct AnnotatedLong : Ch.Elca.Iiop.Idl.IIdlEntity {
            
            /// <summary>
            /// value is an IDL long, a 32-bit int, followed on the wire by its wide-string
            /// description.
            /// </summary>
            [ExplicitSerializationOrderNr(0)]
            public int value;
            
            [ExplicitSerializationOrderNr(1)]
            [StringValue()]
            [WideChar(true)]
            public string description;
            
            public AnnotatedLong(int value, string description) {
                this.value = value;
                this.description = description;
            }
        }
        
        [Serializable()]
        [IdlStruct()]
        [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/StructuredConfig/Limits/AnnotatedDouble:1.0")]
        [ExplicitSerializationOrdered()]
        public struct AnnotatedDouble : Ch.Elca.Iiop.Idl.IIdlEntity {
            
            /// <summary>
            /// value is a 64-bit IDL double, marshalled before the description.
            /// </summary>
            [ExplicitSerializationOrderNr(0)]
            public double value;
            
            [ExplicitSerializationOrderNr(1)]
            [StringValue()]
            [WideChar(true)]
            public string description;
            
            public AnnotatedDouble(double value, string description) {
                this.value = value;
                this.description = description;
            }
        }
        
        [Serializable()]
        [IdlStruct()]
        [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/StructuredConfig/Limits/AnnotatedString:1.0")]
        [ExplicitSerializationOrdered()]
        public struct AnnotatedString : Ch.Elca.Iiop.Idl.IIdlEntity {
            
            /// <summary>
            /// Both value and description are wide strings, so this struct carries no narrow field.
            /// </summary>
            [ExplicitSerializationOrderNr(0)]
            [StringValue()]
            [WideChar(true)]
            public string value;
            
            [ExplicitSerializationOrderNr(1)]
            [StringValue()]
            [WideChar(true)]
            public string description;
            
            public AnnotatedString(string value, string description) {
                this.value = value;
                this.description = description;
            }
        }
        #endregion
    }
}
