/*
 * Declares a remote object interface and the enums it uses, mapped to IDL through IIOP.NET
 * attributes so that .NET code can call or serve it over CORBA IIOP. Most control operations take
 * an int sessionId and return an int. Queries such as GetPanInfo take no session and return
 * unbounded IDL sequences as arrays. The enums keep the IDL values 0 upward in declaration order.
 * Extra C# aliases only reuse those values, so they add nothing to the wire format.
 */
using garvito.ru.Equipment.Observer_package;
namespace garvito.ru.Equipment {

  using garvito.ru.Equipment.Telemetry_package;

  /// <summary>
  /// The repository id must match the id the peer ORB uses for this interface, or the two sides no
  /// longer bind. ConcreteInterface makes IIOP.NET treat it as an ordinary, non-abstract CORBA
  /// interface.
  /// </summary>
  [Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface),
   Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Equipment/Telemetry:1.0")]
  public interface Telemetry : Ch.Elca.Iiop.Idl.IIdlEntity {
    /// <summary>
    /// Each FromIdlName keeps the IDL operation name this method maps from. A C# rename therefore
    /// needs the attribute left as it is.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("IsSessionAvailable")]
    bool IsSessionAvailable(int priority,  out garvito.ru.Equipment.Telemetry_package.UserSessionInformation blockingUser);
    /// <summary>
    /// Besides the returned int, two out values come back: an int result and the session
    /// information in blockingUser. Callers read all three from the single remote call.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("AcquireSessionId")]
    int  AcquireSessionId(garvito.ru.Equipment.Telemetry_package.UserSessionInformation userSession, int priority,  out int result,  out garvito.ru.Equipment.Telemetry_package.UserSessionInformation blockingUser);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("ReleaseSessionId")]
    int  ReleaseSessionId(int sessionId);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("KeepAlive")]
    bool KeepAlive(int sessionId);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("Move")]
    int  Move(int sessionId, garvito.ru.Equipment.Telemetry_package.EValueFlag flag, int panValue, int tiltValue);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("Zoom")]
    int Zoom(int sessionId, garvito.ru.Equipment.Telemetry_package.EValueFlag flag, int value);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("Focus")]
    int Focus(int sessionId, garvito.ru.Equipment.Telemetry_package.EValueFlag flag, int value);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("FocusAuto")]
    int FocusAuto(int sessionId);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("Iris")]
    int Iris(int sessionId, garvito.ru.Equipment.Telemetry_package.EValueFlag flag, int value);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("IrisAuto")]
    int IrisAuto(int sessionId);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("SetPreset")]
    int SetPreset(int sessionId, int pos, [Ch.Elca.Iiop.Idl.StringValueAttribute, Ch.Elca.Iiop.Idl.WideCharAttribute(true)] string label,  out garvito.ru.Equipment.Telemetry_package.SPreset newPreset);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("ConfigurePreset")]
    int ConfigurePreset(int pos, garvito.ru.Equipment.Telemetry_package.SPreset newPreset);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GoPreset")]
    int GoPreset(int sessionId, int pos, double speed);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("RemovePreset")]
    int RemovePreset(int sessionId, int pos);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetMaxPresetsCount")]
    int GetMaxPresetsCount(out int presetCount);
    /// <summary>
    /// XDeviceBusyError is declared only here, on GetTours and on GetTourPoints. Callers of these
    /// three should expect it as an exception rather than as a return code.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetPresetsInfo"),
     Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.Equipment.Telemetry_package.XDeviceBusyError))]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)]
    garvito.ru.Equipment.Telemetry_package.PresetInfo[] GetPresetsInfo();
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetPanInfo")]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)]
    garvito.ru.Equipment.Telemetry_package.FlaggedRangedValue[] GetPanInfo();
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetTiltInfo")]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)]
    garvito.ru.Equipment.Telemetry_package.FlaggedRangedValue[] GetTiltInfo();
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetZoomInfo")]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)]
    garvito.ru.Equipment.Telemetry_package.FlaggedRangedValue[] GetZoomInfo();
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetFocusInfo")]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)]
    garvito.ru.Equipment.Telemetry_package.FlaggedRangedValue[] GetFocusInfo(out bool _auto);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetIrisInfo")]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)]
    garvito.ru.Equipment.Telemetry_package.FlaggedRangedValue[] GetIrisInfo(out bool _auto);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("IsAreaZoomSupported")]
    bool IsAreaZoomSupported();
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("IsPointMoveSupported")]
    bool IsPointMoveSupported();
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("AreaZoom")]
    int AreaZoom(int sessionId, garvito.ru.Equipment.Telemetry_package.RectangleF area);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("PointMove")]
    int PointMove(int sessionId, garvito.ru.Equipment.Telemetry_package.PointF center);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("AbsoluteMove")]
    int AbsoluteMove(int sessionId, garvito.ru.Equipment.Telemetry_package.AbsolutePosition position);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetPositionInformation")]
    int GetPositionInformation(out garvito.ru.Equipment.Telemetry_package.AbsolutePosition position);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetAuxiliaryOperations")]
    [return: Ch.Elca.Iiop.Idl.StringValueAttribute]
    [return: Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)]
    string[] GetAuxiliaryOperations();
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("PerformAuxiliaryOperation")]
    int PerformAuxiliaryOperation(int sessionId, [Ch.Elca.Iiop.Idl.StringValueAttribute, Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string operation);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetTours"),
     Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.Equipment.Telemetry_package.XDeviceBusyError))]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)]
    garvito.ru.Equipment.Telemetry_package.TourData[] GetTours();
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetTourPoints"),
     Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.Equipment.Telemetry_package.XDeviceBusyError))]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)]
    garvito.ru.Equipment.Telemetry_package.PresetInfo[] GetTourPoints([Ch.Elca.Iiop.Idl.StringValueAttribute, Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string tourName);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("PlayTour")]
    int PlayTour(int sessionId, [Ch.Elca.Iiop.Idl.StringValueAttribute, Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string tourName);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("PauseTour")]
    int PauseTour(int sessionId, [Ch.Elca.Iiop.Idl.StringValueAttribute, Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string tourName);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("StopTour")]
    int StopTour(int sessionId, [Ch.Elca.Iiop.Idl.StringValueAttribute, Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string tourName);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("StartFillTour")]
    int StartFillTour(int sessionId, [Ch.Elca.Iiop.Idl.StringValueAttribute, Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string tourName);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("SetTourPoint")]
    int SetTourPoint(int sessionId, [Ch.Elca.Iiop.Idl.StringValueAttribute, Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string presetName, int dwellTime, int moveSpeed);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("StopFillTour")]
    int StopFillTour(int sessionId, [Ch.Elca.Iiop.Idl.StringValueAttribute, Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string tourName);
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("RemoveTour")]
    int RemoveTour(int sessionId, [Ch.Elca.Iiop.Idl.StringValueAttribute, Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string tourName);
  }
}
namespace garvito.ru.Equipment.Observer_package {
  /// <summary>
  /// CORBA marshals an enum by its position, which gives EOFF 0 through EUSER_PRIORITY_MANUAL 4.
  /// Adding or reordering the first five members changes what the peer sees.
  /// </summary>
  [Ch.Elca.Iiop.Idl.IdlEnumAttribute,
   Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Equipment/Observer/EMode:1.0")]
  [System.Serializable]
  public enum EMode {
    EOFF = 0,
    EMANUAL = 1,
    EAUTOMATIC = 2,
    EUSER_PRIORITY = 3,
    EUSER_PRIORITY_MANUAL = 4,
    // Names 044 TelemetryChannel sets from the tag-and-track priority (none, low ... very high), in order.
    eobs_disabled = EOFF,
    eobs_low = EMANUAL,
    eobs_medium = EAUTOMATIC,
    eobs_high = EUSER_PRIORITY,
    eobs_very_high = EUSER_PRIORITY_MANUAL
  }
}
namespace garvito.ru.Equipment.Telemetry_package {
  [Ch.Elca.Iiop.Idl.IdlEnumAttribute,
   Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Equipment/Telemetry/ErrorCode:1.0")]
  [System.Serializable]
  public enum ErrorCode {
    /// <summary>
    /// ENotError is 0, so default(ErrorCode) and any unset field already read as success.
    /// </summary>
    ENotError = 0,
    ESessionUnavailable = 1,
    EGeneralError = 2,
    EPresetError = 3,
    // Names 044 TelemetryChannel and TelemetryControlSession use: done, failed, no such session.
    EC_NO_ERROR = ENotError,
    NGP_R_OK = ENotError,
    /// <summary>
    /// EC_ERROR maps to EGeneralError (2). No alias points at EPresetError (3).
    /// </summary>
    EC_ERROR = EGeneralError,
    NGP_R_NOSID = ESessionUnavailable
  }
  [Ch.Elca.Iiop.Idl.IdlEnumAttribute,
   Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Equipment/Telemetry/EValueFlag:1.0")]
  [System.Serializable]
  public enum EValueFlag {
    /// <summary>
    /// EUNKNOWN is 0 and is default(EValueFlag), so a flag never set reads as EUNKNOWN.
    /// </summary>
    EUNKNOWN = 0,
    EABSOLUTE = 1,
    ERELATIVE = 2,
    ECONTINUOUS = 3,
    // Names 044 TelemetryControlSession sends: an absolute value, a speed (continuous move; the extended
    // speed too).
    FLAG_ABSOLUTE = EABSOLUTE,
    /// <summary>
    /// FLAG_SPEED, FLAG_SPEEDEX and ECONTINUOUS are all 3, so a receiver cannot tell them apart. A
    /// switch with case labels for two of them does not compile, because duplicate case values are
    /// an error.
    /// </summary>
    FLAG_SPEED = ECONTINUOUS,
    FLAG_SPEEDEX = ECONTINUOUS
  }
  [Ch.Elca.Iiop.Idl.IdlEnumAttribute,
   Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Equipment/Telemetry/ETourState:1.0")]
  [System.Serializable]
  public enum ETourState {
    /// <summary>
    /// EIdle is 0, so a default ETourState reads as idle. The four values go on the wire as
    /// positions 0 to 3.
    /// </summary>
    EIdle = 0,
    ETouring = 1,
    EPaused = 2,
    EExtended = 3
  }
}
