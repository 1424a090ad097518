using System.Collections.Generic;

namespace lorvivio.Domain.Bindings
{
    /// <summary>
    /// Update parameters listing entries to bind and to unbind. Both lists start empty and can be
    /// filled but not replaced from outside.
    /// </summary>
    class BindingUpdateParameters : BindingParameters
    {
        public BindingUpdateParameters()
        {
            Bind = new List<string>();
            Unbind = new List<string>();
        }

        public List<string> Bind { get; private set; }
        public List<string> Unbind { get; private set; }
    }
}
