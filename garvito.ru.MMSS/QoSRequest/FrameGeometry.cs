/*
 * Carries a requested frame width and height as two 16-bit signed integers, with width sent first;
 * UQoSRequest holds it under QOS_FrameGeometry.
 */
namespace garvito.ru.MMSS.QoSRequest {
  using System;
  using System.Runtime.InteropServices;
  using Ch.Elca.Iiop.Idl;
  
  /// <summary>IDL:garvito.ru/MMSS/QoSRequest/FrameGeometry:1.0</summary>
  [Serializable()]
  [ExplicitSerializationOrdered()]
  [IdlStruct()]
  [RepositoryID("IDL:garvito.ru/MMSS/QoSRequest/FrameGeometry:1.0")]
  [StructLayout(LayoutKind.Auto)]
  public struct FrameGeometry : Ch.Elca.Iiop.Idl.IIdlEntity {
    
    [ExplicitSerializationOrderNr(0)]
    public Int16 width;
    
    [ExplicitSerializationOrderNr(1)]
    public Int16 height;
    
    /// <summary>
    /// Int16 limits each dimension to 32767, so larger sizes cannot be represented.
    /// </summary>
    public FrameGeometry(System.Int16 width, System.Int16 height) {
      this.width = width;
      this.height = height;
    }
  }
}
