/*
 * Carries the point a start request begins from, as an EStartFrom value, and is the payload of the
 * QOS_StartFrom branch of UQoSRequest.
 */
namespace garvito.ru.MMSS.QoSRequest {
  using System;
  using System.Runtime.InteropServices;
  using Ch.Elca.Iiop.Idl;
  
  /// <summary>IDL:garvito.ru/MMSS/QoSRequest/StartFrom:1.0</summary>
  [Serializable()]
  [ExplicitSerializationOrdered()]
  [IdlStruct()]
  [RepositoryID("IDL:garvito.ru/MMSS/QoSRequest/StartFrom:1.0")]
  [StructLayout(LayoutKind.Auto)]
  public struct StartFrom : Ch.Elca.Iiop.Idl.IIdlEntity {
    
    /// <summary>
    /// Defaults to NextKeyFrame, the zero value, when the struct is default-constructed.
    /// </summary>
    [ExplicitSerializationOrderNr(0)]
    public garvito.ru.MMSS.QoSRequest.StartFrom_package.EStartFrom from;
    
    public StartFrom(garvito.ru.MMSS.QoSRequest.StartFrom_package.EStartFrom from) {
      this.from = from;
    }
  }
}
