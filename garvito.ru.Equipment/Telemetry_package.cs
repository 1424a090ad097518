/*
 * The Telemetry interface's own IDL types that _Telemetry.cs names and no file declared, with the members
 * 044's TelemetryChannel and TelemetryControlSession read and set (FlaggedRangedValue: none reads it).
 */
using System;
using System.Runtime.InteropServices;
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.Equipment.Telemetry_package
{
    [Serializable, StructLayout(LayoutKind.Auto), ExplicitSerializationOrdered, IdlStruct, RepositoryID("IDL:garvito.ru/Equipment/Telemetry/UserSessionInformation:1.0")]
    public struct UserSessionInformation : IIdlEntity
    {
        [ExplicitSerializationOrderNr(0)] [StringValue, WideChar(true)]
        public string userName;

        [ExplicitSerializationOrderNr(1)] [StringValue, WideChar(false)]
        public string hostName;

        public UserSessionInformation(string userName, string hostName)
        {
            this.userName = userName;
            this.hostName = hostName;
        }
    }

    [Serializable, StructLayout(LayoutKind.Auto), ExplicitSerializationOrdered, IdlStruct, RepositoryID("IDL:garvito.ru/Equipment/Telemetry/SPreset:1.0")]
    public struct SPreset : IIdlEntity
    {
        [ExplicitSerializationOrderNr(0)] [StringValue, WideChar(true)]
        public string label;

        [ExplicitSerializationOrderNr(1)]
        public bool savedOnDevice;

        [ExplicitSerializationOrderNr(2)]
        public int absolutePan;

        [ExplicitSerializationOrderNr(3)]
        public int absoluteTilt;

        [ExplicitSerializationOrderNr(4)]
        public int absoluteZoom;

        public SPreset(string label, bool savedOnDevice, int absolutePan, int absoluteTilt, int absoluteZoom)
        {
            this.label = label;
            this.savedOnDevice = savedOnDevice;
            this.absolutePan = absolutePan;
            this.absoluteTilt = absoluteTilt;
            this.absoluteZoom = absoluteZoom;
        }
    }

    [Serializable, StructLayout(LayoutKind.Auto), ExplicitSerializationOrdered, IdlStruct, RepositoryID("IDL:garvito.ru/Equipment/Telemetry/PresetInfo:1.0")]
    public struct PresetInfo : IIdlEntity
    {
        [ExplicitSerializationOrderNr(0)]
        public int pos;

        [ExplicitSerializationOrderNr(1)] [StringValue, WideChar(true)]
        public string name;

        [ExplicitSerializationOrderNr(2)]
        public bool savedOnDevice;

        [ExplicitSerializationOrderNr(3)]
        public int absolutePan;

        [ExplicitSerializationOrderNr(4)]
        public int absoluteTilt;

        [ExplicitSerializationOrderNr(5)]
        public int absoluteZoom;

        public PresetInfo(int pos, string name, bool savedOnDevice, int absolutePan, int absoluteTilt, int absoluteZoom)
        {
            this.pos = pos;
            this.name = name;
            this.savedOnDevice = savedOnDevice;
            this.absolutePan = absolutePan;
            this.absoluteTilt = absoluteTilt;
            this.absoluteZoom = absoluteZoom;
        }
    }

    [Serializable, IdlStruct, RepositoryID("IDL:garvito.ru/Equipment/Telemetry/FlaggedRangedValue:1.0")]
    public struct FlaggedRangedValue : IIdlEntity { }

    [Serializable, StructLayout(LayoutKind.Auto), ExplicitSerializationOrdered, IdlStruct, RepositoryID("IDL:garvito.ru/Equipment/Telemetry/RectangleF:1.0")]
    public struct RectangleF : IIdlEntity
    {
        [ExplicitSerializationOrderNr(0)]
        public float x;

        [ExplicitSerializationOrderNr(1)]
        public float y;

        [ExplicitSerializationOrderNr(2)]
        public float width;

        [ExplicitSerializationOrderNr(3)]
        public float height;

        public RectangleF(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    [Serializable, StructLayout(LayoutKind.Auto), ExplicitSerializationOrdered, IdlStruct, RepositoryID("IDL:garvito.ru/Equipment/Telemetry/PointF:1.0")]
    public struct PointF : IIdlEntity
    {
        [ExplicitSerializationOrderNr(0)]
        public float x;

        [ExplicitSerializationOrderNr(1)]
        public float y;

        public PointF(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    [Serializable, StructLayout(LayoutKind.Auto), ExplicitSerializationOrdered, IdlStruct, RepositoryID("IDL:garvito.ru/Equipment/Telemetry/AbsolutePosition:1.0")]
    public struct AbsolutePosition : IIdlEntity
    {
        [ExplicitSerializationOrderNr(0)]
        public int pan;

        [ExplicitSerializationOrderNr(1)]
        public int tilt;

        [ExplicitSerializationOrderNr(2)]
        public int zoom;

        [ExplicitSerializationOrderNr(3)]
        public int mask;

        public AbsolutePosition(int pan, int tilt, int zoom, int mask)
        {
            this.pan = pan;
            this.tilt = tilt;
            this.zoom = zoom;
            this.mask = mask;
        }
    }

    [Serializable, StructLayout(LayoutKind.Auto), ExplicitSerializationOrdered, IdlStruct, RepositoryID("IDL:garvito.ru/Equipment/Telemetry/TourData:1.0")]
    public struct TourData : IIdlEntity
    {
        [ExplicitSerializationOrderNr(0)] [StringValue, WideChar(false)]
        public string name;

        [ExplicitSerializationOrderNr(1)]
        public ETourState state;

        public TourData(string name, ETourState state)
        {
            this.name = name;
            this.state = state;
        }
    }

    [Serializable, RepositoryID("IDL:garvito.ru/Equipment/Telemetry/XDeviceBusyError:1.0")]
    public class XDeviceBusyError : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
    {
        public XDeviceBusyError() { }
        protected XDeviceBusyError(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
