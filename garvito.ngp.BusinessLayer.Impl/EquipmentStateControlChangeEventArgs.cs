/*
 * Equipment event data for one unit: a unit id, a timestamp and a dictionary of values, tagged
 * with an EEquipmentEventType that is handed to the EquipmentEventArgs base. Callers holding an
 * EIpDeviceState use the first constructor, which translates the state through transformType and
 * chains to the second. Callers that already have an event type use the second constructor
 * directly. The properties are read-only, but Data returns the same dictionary the caller passed
 * in.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using garvito.ru.Notification;
using garvito.ru.ORM;

using garvito.ngp.Component;
using DateTime = System.DateTime;

namespace garvito.ngp.BusinessLayer.Impl
{
    using EIpDeviceState = garvito.ru.Equipment.EIpDeviceState;

    class EquipmentStateControlChangeEventArgs : EquipmentEventArgs
    {
        private string _unitId;
        private DateTime _ts;
        private System.Collections.Generic.IDictionary<String, object> _data;

        /// <summary>
        /// Maps the twelve listed device states one-to-one onto event types. Any other state falls
        /// through to EET_StateControl.
        /// </summary>
        private static EEquipmentEventType transformType(EIpDeviceState type)
        {
            switch (type)
            {
                case EIpDeviceState.EIpDeviceState_StreamControl:
                    return EEquipmentEventType.EET_StreamControl;
                case EIpDeviceState.eEventType_ActiveDirection:
                    return EEquipmentEventType.EET_ActiveDirection;
                case EIpDeviceState.eEventType_Angle:
                    return EEquipmentEventType.EET_Angle;
                case EIpDeviceState.eEventType_Channelization:
                    return EEquipmentEventType.EET_Channelization;
                case EIpDeviceState.eEventType_FlowC:
                    return EEquipmentEventType.EET_FlowC;
                case EIpDeviceState.eEventType_FlowV:
                    return EEquipmentEventType.EET_FlowV;
                case EIpDeviceState.eEventType_Occupancy:
                    return EEquipmentEventType.EET_Occupancy;
                case EIpDeviceState.eEventType_Range:
                    return EEquipmentEventType.EET_Range;
                case EIpDeviceState.eEventType_Rate : 
                    return EEquipmentEventType.EET_Rate;
                case EIpDeviceState.eEventType_RecorgnizedVehicle:
                    return EEquipmentEventType.EET_RecognizedVehicle;
                case EIpDeviceState.eEventType_Speed:
                    return EEquipmentEventType.EET_Speed;
                case EIpDeviceState.eEventType_Strategy:
                    return EEquipmentEventType.EET_Strategy;
                default:
                    return EEquipmentEventType.EET_StateControl;
            }
        }
        
        public EquipmentStateControlChangeEventArgs(String unitId, EIpDeviceState type, DateTime ts, System.Collections.Generic.IDictionary<String, object> av) :
            this(unitId, transformType(type), ts, av) { }

        /// <summary>
        /// Stores the arguments as given with no null checks, so UnitId and Data are null if the
        /// caller passes null.
        /// </summary>
        public EquipmentStateControlChangeEventArgs(String unitId, EEquipmentEventType type, DateTime ts, System.Collections.Generic.IDictionary<String, object> av):base(type)
        {
            _unitId = unitId;
            _ts = ts;
            _data = av;
        }

        internal string UnitId
        {
            get { return _unitId; }
        }

        internal DateTime TimeStamp
        {
            get { return _ts; }
        }

        internal System.Collections.Generic.IDictionary<String, object> Data
        {
            get { return _data; }
        }
    }
}
