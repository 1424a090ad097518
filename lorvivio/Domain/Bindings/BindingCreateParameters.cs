using System.Collections.Generic;

namespace lorvivio.Domain.Bindings
{
    /// <summary>
    /// Parameters for creating a binding. Bind starts as an empty list, so items can be added
    /// without a null check.
    /// </summary>
    class BindingCreateParameters : BindingParameters
    {
        public BindingCreateParameters()
        {
            Bind = new List<string>();
        }

        public List<string> Bind { get; set; }
        public string SourceArchive { get; set; }
    }
}
