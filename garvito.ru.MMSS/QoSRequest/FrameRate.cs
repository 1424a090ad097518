/*
 * Wraps a single-precision frames-per-second value as the payload of the QOS_FrameRate branch of
 * UQoSRequest.
 */
namespace garvito.ru.MMSS.QoSRequest {
  using System;
  using System.Runtime.InteropServices;
  using Ch.Elca.Iiop.Idl;
  
  /// <summary>IDL:garvito.ru/MMSS/QoSRequest/FrameRate:1.0</summary>
  [Serializable()]
  [ExplicitSerializationOrdered()]
  [IdlStruct()]
  [RepositoryID("IDL:garvito.ru/MMSS/QoSRequest/FrameRate:1.0")]
  [StructLayout(LayoutKind.Auto)]
  public struct FrameRate : Ch.Elca.Iiop.Idl.IIdlEntity {
    
    /// <summary>
    /// The field is a float rather than an integer, so fractional rates can be represented.
    /// </summary>
    [ExplicitSerializationOrderNr(0)]
    public Single fps;
    
    public FrameRate(System.Single fps) {
      this.fps = fps;
    }
  }
}
