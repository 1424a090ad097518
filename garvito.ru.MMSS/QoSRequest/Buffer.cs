/*
 * Carries a buffer request as a duration and a start string, sent in the order set by the
 * serialization order numbers; UQoSRequest holds it under QOS_Buffer.
 */
namespace garvito.ru.MMSS.QoSRequest {
  using System;
  using System.Runtime.InteropServices;
  using Ch.Elca.Iiop.Idl;
  
  /// <summary>IDL:garvito.ru/MMSS/QoSRequest/Buffer:1.0</summary>
  [Serializable()]
  [ExplicitSerializationOrdered()]
  [IdlStruct()]
  [RepositoryID("IDL:garvito.ru/MMSS/QoSRequest/Buffer:1.0")]
  [StructLayout(LayoutKind.Auto)]
  public struct Buffer : Ch.Elca.Iiop.Idl.IIdlEntity {
    
    [ExplicitSerializationOrderNr(0)]
    public Int32 duration;
    
    /// <summary>
    /// Sent as a narrow IDL string rather than a wide one.
    /// </summary>
    [ExplicitSerializationOrderNr(1)]
    [StringValue()]
    [WideChar(false)]
    public System.String start;
    
    public Buffer(System.Int32 duration, System.String start) {
      this.duration = duration;
      this.start = start;
    }
  }
}
