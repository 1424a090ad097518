/*
 * Equipment IDL types that 043 and 044 name and no file of this part declares: a device's state as its events
 * report it, the reasons of PTZ events, and the observer's tag-and-track tracker.
 */
using System;
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.Equipment
{
    [IdlEnum, Serializable, RepositoryID("IDL:garvito.ru/Equipment/EIpDeviceState:1.0")]
    public enum EIpDeviceState
    {
        Unknown,
        EIpDeviceState_Full_Operative,
        EIpDeviceState_Full_Operative_Other,
        EIpDeviceState_Partially_Operative1,
        EIpDeviceState_Partially_Operative2,
        EIpDeviceState_Partially_Operative3,
        EIpDeviceState_Partially_Operative4,
        EIpDeviceState_Partially_Operative5,
        EIpDeviceState_Partially_Operative6,
        EIpDeviceState_Not_Operative,
        EIpDeviceState_StreamControl,
        eEventType_ActiveDirection,
        eEventType_Angle,
        eEventType_Channelization,
        eEventType_FlowC,
        eEventType_FlowV,
        eEventType_Occupancy,
        eEventType_Range,
        eEventType_Rate,
        eEventType_RecorgnizedVehicle,
        eEventType_Speed,
        eEventType_Strategy
    }

    [IdlEnum, Serializable, RepositoryID("IDL:garvito.ru/Equipment/PtzEventReason:1.0")]
    public enum PtzEventReason { PresetChanged, PtzChangeDomeState_Operative, PtzChangeDomeState_Failed }
}

namespace garvito.ru.Equipment.Observer_package
{
    /// <summary>A tracker of the observer's tag-and-track mode: which camera follows which.</summary>
    [IdlStruct, Serializable, RepositoryID("IDL:garvito.ru/Equipment/Observer/Tracker:1.0")]
    public struct Tracker : IIdlEntity
    {
        public string Camera;
        public int Preset;
        public Tracker(string Camera, int Preset) { this.Camera = Camera; this.Preset = Preset; }
    }
}
