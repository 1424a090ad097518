/*
 * Rule action that names a counter by Guid and an operation to apply to it. ActionHolder stores it
 * in XML as a Counter element and an integer Operation element.
 */
using System;
using System.Xml.Serialization;
using garvito.ngp.BusinessLayer.RuleAction;
using garvito.ru.ORM;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Действие типа счетчик
    /// </summary>
    public class CounterAction : Action, ICounterAction
    {
        private Guid _counter = Guid.Empty;

        public Guid Counter
        {
            get { return _counter; }
            set { _counter = value; }
        }

        private ECounterOperation _operation;

        [XmlIgnore]
        public ECounterOperation Operation
        {
            get { return _operation; }
            set { _operation = value; }
        }


        /// <summary>
        /// XML form of Operation. The enum is written as its integer value, and any integer read
        /// back is cast without a range check, so ActionHolder never handles the enum type itself.
        /// </summary>
        [XmlElement(ElementName = "Operation")]
        public int XmlOperation
        {
            get { return (int)_operation; }
            set { _operation = (ECounterOperation)value; }
        }


        public CounterAction(ICounterAction a)
            : base()
        {
            _counter = a.Counter;
            _operation = a.Operation;
        }

        public CounterAction()
        { }


        public override RuleActionType ActionType()
        {
            return RuleActionType.ACTION_COUNTER;
        }

        public override bool Equals(object other)
        {
            var otherAction = other as CounterAction;
            if (null == otherAction)
                return false;
            // Two counter actions are equal when they target the same counter Guid with the same
            // operation.
            return Counter == otherAction.Counter && Operation == otherAction.Operation;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override object Clone()
        {
            return new CounterAction(this);
        }
    }
}
