/*
 * Lists the three choices a StartFrom request can carry; NextKeyFrame is zero and so the default.
 */
namespace garvito.ru.MMSS.QoSRequest.StartFrom_package {
  using System;
  using Ch.Elca.Iiop.Idl;
  
  /// <summary>IDL:garvito.ru/MMSS/QoSRequest/StartFrom/EStartFrom:1.0</summary>
  [Serializable()]
  [IdlEnum()]
  [RepositoryID("IDL:garvito.ru/MMSS/QoSRequest/StartFrom/EStartFrom:1.0")]
  public enum EStartFrom {
    NextKeyFrame, 
    PrevKeyFrame, 
    Preroll, 
  }
}
