/*
 * Base class for the support wizard states. It adds a StateFactory, set once in the constructor,
 * so derived states can build the next state.
 */
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.Utility.Wizard;
using DRAREREX.Framework.UI.Utility.Wizard.Contracts;

namespace DRAREREX.LanriNix.Support.Wizard.State
{
    public class BaseState<T> : AbstractState<T>
        where T : AbstractPage
    {
        private StateFactory _factory;

        protected StateFactory Factory
        {
            get { return _factory; }
            private set { _factory = value; }
        }

        public BaseState(T page, IState previousState, StateFactory factory) : base(page, previousState)
        {
            // The setter is private, so the factory stays fixed after construction.
            Factory = Guard.ArgumentNotNull(factory, "factory");
        }
    }
}
