/*
 * Describes a SwitchRelay rule action as a relay name plus a desired effect. The effect is kept as
 * a StateControlSwitch in memory and as an integer in XML.
 */
using garvito.ngp.BusinessLayer.RuleAction;
using garvito.ru.ORM;
using garvito.ru.Notification.StateControl_package;

using System;
using System.Xml.Serialization;
using CommonNotification;


namespace garvito.ngp.BusinessLayer.Impl
{
    public class SwitchRelayAction : Action, ISwitchRelayAction
    {
        /// <summary>
        /// Имя реле.
        /// </summary>
        private String _relay;
        public String Relay
        {
            get
            {
                return _relay;
            }
            set
            {
                _relay = value;
            }
        }
        /// <summary>
        /// Желаемый вид работы реле.
        /// </summary>
        private StateControlSwitch _effect;
        [XmlIgnore]
        public StateControlSwitch Effect
        {
            get
            {
                return _effect;
            }
            set
            {
                _effect = value;
            }
        }
        /// <summary>
        /// The stored integer is that of the EDirective returned by StateControlClient.Convert, not
        /// the StateControlSwitch value itself. Reading casts the int to EDirective and converts it
        /// back, so the XML form depends on that pair of conversions.
        /// </summary>
        [XmlElement(ElementName = "Effect")]
        public int XmlEffect
        {
            get
            {
                return (int)StateControlClient.Convert(_effect);
            }
            set
            {
                _effect = StateControlClient.Convert((EDirective)value);
            }
        }

        /// <summary>
        /// Copies the relay name and effect directly, without passing through the EDirective
        /// conversion.
        /// </summary>
        public SwitchRelayAction(ISwitchRelayAction a)
        {
            _relay = a.Relay;
            _effect = a.Effect;
        }

        public SwitchRelayAction()
        {
        }

        public override RuleActionType ActionType()
        {
            return RuleActionType.SwitchRelay;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Equal only when the relay names match by string value and the effects are equal; a null
        /// argument or another type gives false.
        /// </summary>
        public override bool Equals(object other)
        {
            SwitchRelayAction a = other as SwitchRelayAction;
            if (a == null)
                return false;
            return _relay == a._relay
                && _effect == a._effect;
        }

        public override object Clone()
        {
            SwitchRelayAction a = new SwitchRelayAction();
            a._relay = _relay;
            a._effect = _effect;
            return a;
        }
    }
}
