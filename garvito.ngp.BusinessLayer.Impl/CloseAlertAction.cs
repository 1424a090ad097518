/*
 * Describes a CloseAlert rule action by zone, resolution, and whether locked alerts are closed
 * too. The resolution enum is stored as an integer in XML, and comparison and cloning use all
 * three fields.
 */
using garvito.ngp.BusinessLayer.RuleAction;
using garvito.ru.ORM;

using System;
using System.Xml.Serialization;


namespace garvito.ngp.BusinessLayer.Impl
{
    public class CloseAlertAction : Action, ICloseAlertAction
    {
        /// <summary>
        /// Зона сигнала
        /// </summary>
        private String _zone = "";
        public String Zone
        {
            get
            {
                return _zone;
            }
            set
            {
                _zone = value;
            }
        }
        /// <summary>
        /// Информация о результатах устранения причины и завершения обслуживания сигнала.
        /// </summary>
        private ECloseAlertResolution _resolution = ECloseAlertResolution.ManuallyClosed;
        [XmlIgnore]
        public ECloseAlertResolution Resolution
        {
            get
            {
                return _resolution;
            }
            set
            {
                _resolution = value;
            }
        }
        /// <summary>
        /// Serialized as the enum's underlying integer. The setter casts any int without a range
        /// check, so a number that names no member is stored as it is.
        /// </summary>
        [XmlElement(ElementName = "Resolution")]
        public int XmlResolution
        {
            get
            {
                return (int)_resolution;
            }
            set
            {
                _resolution = (ECloseAlertResolution)value;
            }
        }
        /// <summary>
        /// Признак закрытия сигналов, установленных в заблокированное состояние.
        /// </summary>
        private Boolean _closeLocked;
        public Boolean CloseLocked
        {
            get
            {
                return _closeLocked;
            }
            set
            {
                _closeLocked = value;
            }
        }

        /// <summary>
        /// Overwrites both field defaults with the interface's values, including a null zone if the
        /// source holds one.
        /// </summary>
        public CloseAlertAction(ICloseAlertAction a)
        {
            _zone = a.Zone;
            _resolution = a.Resolution;
            _closeLocked = a.CloseLocked;
        }

        public CloseAlertAction()
        {
        }

        public override RuleActionType ActionType()
        {
            return RuleActionType.CloseAlert;
        }

        /// <summary>
        /// Equal only when the zone strings, the resolution and the lock flag all match; a null or
        /// differently typed argument gives false.
        /// </summary>
        public override bool Equals(object other)
        {
            CloseAlertAction a = other as CloseAlertAction;
            if (a == null)
                return false;
            return _zone == a._zone
                && _resolution == a._resolution
                && _closeLocked == a._closeLocked;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override object Clone()
        {
            CloseAlertAction a = new CloseAlertAction();
            a._zone = _zone;
            a._resolution = _resolution;
            a._closeLocked = _closeLocked;
            return a;
        }
    }
}
