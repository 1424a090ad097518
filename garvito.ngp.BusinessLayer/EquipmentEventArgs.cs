/*
 * Event data carrying one equipment event type, fixed at construction and read-only through Type.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
    public class EquipmentEventArgs : EventArgs
    {
        private EEquipmentEventType _type;
        public EquipmentEventArgs(EEquipmentEventType type)
        {
            _type = type;
        }
        public EEquipmentEventType Type { get { return _type; } }
    }
}
