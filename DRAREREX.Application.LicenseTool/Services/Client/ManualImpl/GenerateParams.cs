/*
 * Serialized as an element named params in the empty namespace, carrying the required demo flag.
 */
using System.Runtime.Serialization;

namespace DRAREREX.Application.LicenseTool.Services.Client.ManualImpl
{
    [DataContract(Name = "params", Namespace="")]
    public class GenerateParams
    {
        [DataMember(IsRequired = true)]
        public bool demo { get; set; }
    }
}
