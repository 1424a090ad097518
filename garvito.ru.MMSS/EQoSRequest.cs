/*
 * Lists the request kinds that UQoSRequest takes as its discriminator, each selecting one branch
 * struct.
 */
namespace garvito.ru.MMSS {
  using System;
  using Ch.Elca.Iiop.Idl;
  
  /// <summary>IDL:garvito.ru/MMSS/EQoSRequest:1.0</summary>
  [Serializable()]
  [IdlEnum()]
  [RepositoryID("IDL:garvito.ru/MMSS/EQoSRequest:1.0")]
  public enum EQoSRequest {
    QOS_OnlyKeyFrames, 
    QOS_FrameRate, 
    QOS_FrameGeometry, 
    QOS_Buffer, 
    QOS_StartFrom, 
  }
}
