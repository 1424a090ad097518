/*
 * Bundles a name, a form of any type and a processing type, set only by the constructor.
 */
using Drarerex.Ngp.BusinessLayer.Configuration;

namespace garvito.ngp.BusinessLayer
{
    public class EventVisualisation<T>
    {
        public string Name { get; private set; }
        public EProcessingTypes ProcessingType { get; private set; }
        public T Form { get; private set; }

        /// <summary>
        /// An omitted processingType falls back to the enum's zero value.
        /// </summary>
        public EventVisualisation(string name, T form, EProcessingTypes processingType = default(EProcessingTypes))
        {
            Name = name;
            ProcessingType = processingType;
            Form = form;
        }
    }

}//ns
