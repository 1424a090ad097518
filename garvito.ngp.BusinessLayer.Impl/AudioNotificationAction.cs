/*
 * Holds a notifier identifier and a timeout for an AudioNotification rule action. A text form of
 * the timeout is used for XML, and Equals and Clone work by value.
 */
using garvito.ngp.BusinessLayer.RuleAction;
using garvito.ru.ORM;

using System;
using System.Xml.Serialization;


namespace garvito.ngp.BusinessLayer.Impl
{
    public class AudioNotificationAction : Action, IAudioNotificationAction
    {
        /// <summary>
        /// Идентификатор уведомителя
        /// </summary>
        private String _notifier;
        public String Notifier
        {
            get
            {
                return _notifier;
            }
            set
            {
                _notifier = value;
            } 
        }
        /// <summary>
        /// Таймаут
        /// </summary>
        private TimeSpan _timeout;
        /// <summary>
        /// Kept out of XML; XmlTimeout below carries the same field as text.
        /// </summary>
        [XmlIgnore]
        public TimeSpan Timeout
        {
            get
            {
                return _timeout;
            }
            set
            {
                _timeout = value;
            }
        }
        /// <summary>
        /// Writes the timeout with TimeSpan.ToString and reads it back with TimeSpan.Parse, so 90
        /// seconds becomes "00:01:30". Text that Parse cannot read makes the setter throw.
        /// </summary>
        [XmlElement(ElementName = "Timeout")]
        public String XmlTimeout
        {
            get
            {
                return _timeout.ToString();
            }
            set
            {
                _timeout = TimeSpan.Parse(value);
            }
        }

        public AudioNotificationAction(IAudioNotificationAction a)
        {
            _notifier = a.Notifier;
            // Rebuilds the interval from its tick count, which gives an equal TimeSpan.
            _timeout = new TimeSpan(a.Timeout.Ticks);
        }

        public AudioNotificationAction()
        {
        }

        public override RuleActionType ActionType()
        {
            return RuleActionType.AudioNotification;
        }

        /// <summary>
        /// Matches only another AudioNotificationAction with the same notifier string and the same
        /// timeout, compared to the tick.
        /// </summary>
        public override bool Equals(object other)
        {
            AudioNotificationAction a = other as AudioNotificationAction;
            if (a == null)
                return false;
            return  _notifier == a._notifier
                && _timeout.Equals(a._timeout);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override object Clone()
        {
            AudioNotificationAction a = new AudioNotificationAction();
            a._notifier = _notifier;
            a._timeout = TimeSpan.FromTicks(_timeout.Ticks);
            return a;
        }
    }
}
