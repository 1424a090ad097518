/*
 * The MMSS detector event and its rectangles, which no file declared: the NvrLogic service (044 ServerSide)
 * receives them from detectors, stores them, and copies them into alerts and rule-action events.
 */
using System;
using System.Runtime.InteropServices;
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.MMSS.DetectorEventDetails {
 [Serializable, StructLayout(LayoutKind.Auto), IdlStruct, ExplicitSerializationOrdered]
 [RepositoryID("IDL:garvito.ru/MMSS/DetectorEventDetails/Rectangle:1.0")]
 public struct Rectangle : IIdlEntity {
  [ExplicitSerializationOrderNr(0)] public double Left;
  [ExplicitSerializationOrderNr(1)] public double Top;
  [ExplicitSerializationOrderNr(2)] public double Right;
  [ExplicitSerializationOrderNr(3)] public double Bottom;
  public Rectangle(double Left, double Top, double Right, double Bottom) {
   this.Left = Left;
   this.Top = Top;
   this.Right = Right;
   this.Bottom = Bottom;
  }
 }
}
namespace garvito.ru.MMSS {
 [Serializable, StructLayout(LayoutKind.Auto), IdlStruct, ExplicitSerializationOrdered]
 [RepositoryID("IDL:garvito.ru/MMSS/DetectorEvent:1.0")]
 public struct DetectorEvent : IIdlEntity {
  [ExplicitSerializationOrderNr(0)] public garvito.ru.Notification.Guid Id;
  [ExplicitSerializationOrderNr(1), StringValue, WideChar(false)] public string SourceId;
  [ExplicitSerializationOrderNr(2), StringValue, WideChar(false)] public string OriginId;
  [ExplicitSerializationOrderNr(3)] public short DetectorId;
  [ExplicitSerializationOrderNr(4), StringValue, WideChar(false)] public string Type;
  [ExplicitSerializationOrderNr(5)] public garvito.ru.MMSS.EAlertState Alert;
  [ExplicitSerializationOrderNr(6), IdlSequence(0)] public garvito.ru.MMSS.DetectorEventDetails.Rectangle[] Rectangles;
  [ExplicitSerializationOrderNr(7)] public garvito.ru.Notification.DateTime TimeStamp;
  public DetectorEvent(garvito.ru.Notification.Guid Id, string SourceId, string OriginId, short DetectorId, string Type,
                       garvito.ru.MMSS.EAlertState Alert, garvito.ru.MMSS.DetectorEventDetails.Rectangle[] Rectangles,
                       garvito.ru.Notification.DateTime TimeStamp) {
   this.Id = Id;
   this.SourceId = SourceId;
   this.OriginId = OriginId;
   this.DetectorId = DetectorId;
   this.Type = Type;
   this.Alert = Alert;
   this.Rectangles = Rectangles;
   this.TimeStamp = TimeStamp;
  }
 }

 // A storage's failure to read or write a volume file, as the NvrLogic service stores it.
 [Serializable, StructLayout(LayoutKind.Auto), IdlStruct, ExplicitSerializationOrdered]
 [RepositoryID("IDL:garvito.ru/MMSS/FileError:1.0")]
 public struct FileError : IIdlEntity {
  [ExplicitSerializationOrderNr(0), StringValue, WideChar(false)] public string Storage;
  [ExplicitSerializationOrderNr(1), StringValue, WideChar(false)] public string Volume;
  [ExplicitSerializationOrderNr(2)] public garvito.ru.Notification.DateTime IssuedAt;
 }
}
