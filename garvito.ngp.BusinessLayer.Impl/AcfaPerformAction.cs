/*
 * Holds the two string settings, Object and Request, of a rule action tagged AcfaPerform, and
 * supports copying from any IAcfaPerformAction, cloning, and comparison by value of both strings.
 */
using garvito.ngp.BusinessLayer.RuleAction;
using garvito.ru.ORM;


namespace garvito.ngp.BusinessLayer.Impl
{
    public class AcfaPerformAction : Action, IAcfaPerformAction
    {       
        /// <summary>
        /// Объект
        /// </summary>
        private string _object;
        public string Object
        {
            get
            {
                return _object;
            }
            set
            {
                _object = value;
            }
        }
        /// <summary>
        /// Запрос.
        /// </summary>
        private string _request;
        public string Request
        {
	        get 
            {
                return _request;
            }
	        set 
            {
                _request = value;
            }
        }

        /// <summary>
        /// Copies both strings from the interface instance. The argument a must not be null,
        /// because its properties are read directly.
        /// </summary>
        public AcfaPerformAction(IAcfaPerformAction a)
        {
            _object = a.Object;
            _request = a.Request;
        }

        public AcfaPerformAction()
        {

        }

        public override RuleActionType ActionType()
        {
            return RuleActionType.AcfaPerform;
        }

        /// <summary>
        /// Equal only to another AcfaPerformAction whose Object and Request match by string value.
        /// Two null strings count as equal, and a null argument or any other type gives false.
        /// </summary>
        public override bool Equals(object other)
        {
            AcfaPerformAction a;
            if ((a = other as AcfaPerformAction)==null)
            {
                return false;
            }
            return Object==a.Object && Request==a.Request;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Builds the copy through the public setters. Strings are immutable, so sharing the
        /// references is enough.
        /// </summary>
        public override object Clone()
        {
            AcfaPerformAction a = new AcfaPerformAction();
            a.Object = Object;
            a.Request = Request;
            return a;
        }
    }
}
