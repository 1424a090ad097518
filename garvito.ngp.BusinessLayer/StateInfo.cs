/*
 * A named component with a display name, plus a processing type that is fixed at construction and
 * read-only.
 */
using Drarerex.Ngp.BusinessLayer.Configuration;

namespace garvito.ngp.BusinessLayer
{
    public class StateInfo : ComponentWithDisplayName
    {
        public StateInfo(string name, string displayName, EProcessingTypes type) : base(name, displayName)
        {
            ProcessingType = type;
        }

        public EProcessingTypes ProcessingType { get; }
    }
}
