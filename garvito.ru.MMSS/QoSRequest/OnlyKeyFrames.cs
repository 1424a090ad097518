/*
 * Wraps one boolean, enabled, as the payload of the QOS_OnlyKeyFrames branch of UQoSRequest.
 */
namespace garvito.ru.MMSS.QoSRequest {
  using System;
  using System.Runtime.InteropServices;
  using Ch.Elca.Iiop.Idl;
  
  /// <summary>IDL:garvito.ru/MMSS/QoSRequest/OnlyKeyFrames:1.0</summary>
  [Serializable()]
  [ExplicitSerializationOrdered()]
  [IdlStruct()]
  [RepositoryID("IDL:garvito.ru/MMSS/QoSRequest/OnlyKeyFrames:1.0")]
  [StructLayout(LayoutKind.Auto)]
  public struct OnlyKeyFrames : Ch.Elca.Iiop.Idl.IIdlEntity {
    
    [ExplicitSerializationOrderNr(0)]
    public Boolean enabled;
    
    /// <summary>
    /// A default-constructed instance has enabled set to false, as any C# struct field starts out.
    /// </summary>
    public OnlyKeyFrames(System.Boolean enabled) {
      this.enabled = enabled;
    }
  }
}
