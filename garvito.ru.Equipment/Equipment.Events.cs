/*
 * Equipment IDL types that 044 names and no file of this part declares: the device and PTZ state events its
 * system event converters read and the NvrLogic service stores, the tracker change event, a device's
 * information service (firmware, dynamic parameters), a device node's operations, and the tag-and-track
 * observer.
 */
namespace garvito.ru.Equipment {
  using System;
  using System.Runtime.InteropServices;
  using Ch.Elca.Iiop.Idl;

  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [IdlStruct]
  [RepositoryID("IDL:garvito.ru/Equipment/IpDeviceStateEvent:1.0")]
  public struct IpDeviceStateEvent : IIdlEntity {

    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(false)]
    public string UnitId;

    [ExplicitSerializationOrderNr(1)]
    public garvito.ru.Equipment.EIpDeviceState State;

    [ExplicitSerializationOrderNr(2)]
    public garvito.ru.Notification.DateTime TimeStamp;

    public IpDeviceStateEvent(string UnitId, garvito.ru.Equipment.EIpDeviceState State, garvito.ru.Notification.DateTime TimeStamp) {
      this.UnitId = UnitId;
      this.State = State;
      this.TimeStamp = TimeStamp;
    }
  }

  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [IdlStruct]
  [RepositoryID("IDL:garvito.ru/Equipment/PtzEvent:1.0")]
  public struct PtzEvent : IIdlEntity {

    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(false)]
    public string PtzControl;

    [ExplicitSerializationOrderNr(1)]
    public garvito.ru.Equipment.PtzEventReason Reason;

    [ExplicitSerializationOrderNr(2)]
    public int PresetNumber;

    [ExplicitSerializationOrderNr(3)]
    public garvito.ru.Notification.DateTime RaisedAt;

    public PtzEvent(string PtzControl, garvito.ru.Equipment.PtzEventReason Reason, int PresetNumber, garvito.ru.Notification.DateTime RaisedAt) {
      this.PtzControl = PtzControl;
      this.Reason = Reason;
      this.PresetNumber = PresetNumber;
      this.RaisedAt = RaisedAt;
    }
  }

  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [IdlStruct]
  [RepositoryID("IDL:garvito.ru/Equipment/TrackChangedEvent:1.0")]
  public struct TrackChangedEvent : IIdlEntity {

    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(false)]
    public string telemetryName;

    [ExplicitSerializationOrderNr(1)]
    [StringValue]
    [WideChar(false)]
    public string trackerName;

    [ExplicitSerializationOrderNr(2)]
    public int trackId;

    public TrackChangedEvent(string telemetryName, string trackerName, int trackId) {
      this.telemetryName = telemetryName;
      this.trackerName = trackerName;
      this.trackId = trackId;
    }
  }

  [Serializable]
  [IdlEnum]
  [RepositoryID("IDL:garvito.ru/Equipment/EAcquiringFirmwareResult:1.0")]
  public enum EAcquiringFirmwareResult {
    Success,
    Failed,
    Unknown
  }

  [Serializable]
  [IdlEnum]
  [RepositoryID("IDL:garvito.ru/Equipment/EAcquiringDynamicParametersResult:1.0")]
  public enum EAcquiringDynamicParametersResult {
    Success,
    BadOperation,
    InvalidArgumentValue
  }

  [RepositoryID("IDL:garvito.ru/Equipment/DeviceInformation:1.0")]
  [Ch.Elca.Iiop.Idl.InterfaceType(IdlTypeInterface.ConcreteInterface)]
  public interface DeviceInformation : IIdlEntity {

    [FromIdlName("AcquireActualFirmware")]
    EAcquiringFirmwareResult AcquireActualFirmware([StringValue, WideChar(false)] out string firmware);

    /// <summary>The device's parameters of the named context, as JSON.</summary>
    [FromIdlName("AcquireDynamicParameters")]
    EAcquiringDynamicParametersResult AcquireDynamicParameters([StringValue, WideChar(false)] string contextName,
      [StringValue, WideChar(true)] out string jsonData);
  }

  [RepositoryID("IDL:garvito.ru/Equipment/DeviceNodeOperation:1.0")]
  [Ch.Elca.Iiop.Idl.InterfaceType(IdlTypeInterface.ConcreteInterface)]
  public interface DeviceNodeOperation : IIdlEntity {

    /// <summary>Starts the named operation; returns the id of the running operation.</summary>
    [FromIdlName("StartOperation")]
    int StartOperation([StringValue, WideChar(false)] string operationId);
  }

  [RepositoryID("IDL:garvito.ru/Equipment/Observer:1.0")]
  [Ch.Elca.Iiop.Idl.InterfaceType(IdlTypeInterface.ConcreteInterface)]
  public interface Observer : IIdlEntity {

    [FromIdlName("FollowTrack")]
    void FollowTrack([StringValue, WideChar(false)] string corbaName, int trackId);

    [FromIdlName("MoveToCoords")]
    void MoveToCoords([StringValue, WideChar(false)] string corbaName, float x, float y);

    [FromIdlName("SetMode")]
    void SetMode(garvito.ru.Equipment.Observer_package.EMode mode);

    [FromIdlName("SetSwitchingFrequency")]
    void SetSwitchingFrequency(int frequency);

    [FromIdlName("TakeControl")]
    void TakeControl();

    [FromIdlName("ReleaseControl")]
    void ReleaseControl();
  }
}
