/*
 * The Telemetry interface's own IDL types that _Telemetry.cs names and no file declared. Their members
 * come in with the parts that read them.
 */
using System;
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.Equipment.Telemetry_package
{
    [Serializable, IdlStruct, RepositoryID("IDL:garvito.ru/Equipment/Telemetry/UserSessionInformation:1.0")]
    public struct UserSessionInformation : IIdlEntity { }

    [Serializable, IdlStruct, RepositoryID("IDL:garvito.ru/Equipment/Telemetry/SPreset:1.0")]
    public struct SPreset : IIdlEntity { }

    [Serializable, IdlStruct, RepositoryID("IDL:garvito.ru/Equipment/Telemetry/PresetInfo:1.0")]
    public struct PresetInfo : IIdlEntity { }

    [Serializable, IdlStruct, RepositoryID("IDL:garvito.ru/Equipment/Telemetry/FlaggedRangedValue:1.0")]
    public struct FlaggedRangedValue : IIdlEntity { }

    [Serializable, IdlStruct, RepositoryID("IDL:garvito.ru/Equipment/Telemetry/RectangleF:1.0")]
    public struct RectangleF : IIdlEntity { }

    [Serializable, IdlStruct, RepositoryID("IDL:garvito.ru/Equipment/Telemetry/PointF:1.0")]
    public struct PointF : IIdlEntity { }

    [Serializable, IdlStruct, RepositoryID("IDL:garvito.ru/Equipment/Telemetry/AbsolutePosition:1.0")]
    public struct AbsolutePosition : IIdlEntity { }

    [Serializable, IdlStruct, RepositoryID("IDL:garvito.ru/Equipment/Telemetry/TourData:1.0")]
    public struct TourData : IIdlEntity { }

    [Serializable, RepositoryID("IDL:garvito.ru/Equipment/Telemetry/XDeviceBusyError:1.0")]
    public class XDeviceBusyError : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
    {
        public XDeviceBusyError() { }
        protected XDeviceBusyError(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
