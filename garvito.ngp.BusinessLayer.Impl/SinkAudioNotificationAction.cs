/*
 * Holds a SinkAudioNotification rule action: a state-control identifier, source and sink endpoint
 * identifiers, and a hold timeout. The timeout is one TimeSpan field exposed three ways: as a
 * TimeSpan and as a tick count, both left out of XML, and as text, which is the only form
 * serialized. Equals and Clone cover all four fields.
 */
using garvito.ngp.BusinessLayer.RuleAction;
using garvito.ru.ORM;

using System;
using System.Xml.Serialization;


namespace garvito.ngp.BusinessLayer.Impl
{
    public class SinkAudioNotificationAction : Action, ISinkAudioNotificationAction
    {
        /// <summary>
        /// Идентификатор сигнала ВУ
        /// </summary>
        private String _stateControlAP;
        /// <summary>
        /// Each public identifier property is backed by a private field with an AP suffix. Only the
        /// properties are serialized, so the XML element names are StateControl, SourceEndpoint and
        /// SinkEndpoint.
        /// </summary>
        public String StateControl
        {
            get
            {
                return _stateControlAP;
            }
            set
            {
                _stateControlAP = value;
            }
        }
        /// <summary>
        /// Идентификатор конечной точки источника
        /// </summary>
        private String _sourceEndpointAP;
        public String SourceEndpoint
        {
            get
            {
                return _sourceEndpointAP;
            }
            set
            {
                _sourceEndpointAP = value;
            }
        }
        /// <summary>
        /// Идентификатор конечной точки приёмника
        /// </summary>
        private String _sinkEndpointAP;
        public String SinkEndpoint
        {
            get
            {
                return _sinkEndpointAP;
            }
            set
            {
                _sinkEndpointAP = value;
            }
        }
        /// <summary>
        /// Время удерживания команды.
        /// </summary>
        private TimeSpan _timeout;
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
        /// Reads and writes the same field in 100-nanosecond ticks. Setting 50,000,000 gives a
        /// 5-second timeout, which XmlTimeout then renders as "00:00:05".
        /// </summary>
        [XmlIgnore]
        public long TimeoutTicks
        {
            get
            {
                return _timeout.Ticks;
            }
            set
            {
                _timeout = new TimeSpan(value);
            }
        }

        /// <summary>
        /// The only serialized form of the timeout. It reads with TimeSpan.Parse, so text that
        /// Parse rejects makes deserialization fail.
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

        /// <summary>
        /// Copies the three identifiers and rebuilds the timeout from its ticks. The argument a
        /// must not be null.
        /// </summary>
        public SinkAudioNotificationAction(ISinkAudioNotificationAction a)
        {
            _stateControlAP = a.StateControl;
            _sourceEndpointAP = a.SourceEndpoint;
            _sinkEndpointAP = a.SinkEndpoint;
            _timeout = new TimeSpan(a.Timeout.Ticks);
        }

        public SinkAudioNotificationAction()
        {
        }

        /// <summary>
        /// Copies the fields in the reverse order of the copy constructor. The order has no effect,
        /// because each assignment is independent.
        /// </summary>
        public override object Clone()
        {
            SinkAudioNotificationAction a = new SinkAudioNotificationAction();
            a._sinkEndpointAP = _sinkEndpointAP;
            a._sourceEndpointAP = _sourceEndpointAP;
            a._stateControlAP = _stateControlAP;
            a._timeout = new TimeSpan(_timeout.Ticks);
            return a;
        }

        public override bool Equals(object other)
        {
            SinkAudioNotificationAction a = other as SinkAudioNotificationAction;
            if (a == null)
                return false;
            // Equal only to another SinkAudioNotificationAction whose three identifiers match by
            // string value and whose timeout matches to the tick.
            return _sinkEndpointAP == a._sinkEndpointAP
                && _sourceEndpointAP == a._sourceEndpointAP
                && _stateControlAP == a._stateControlAP
                && _timeout == a._timeout;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override RuleActionType ActionType()
        {
            return RuleActionType.SinkAudioNotification;
        }
    }
}
