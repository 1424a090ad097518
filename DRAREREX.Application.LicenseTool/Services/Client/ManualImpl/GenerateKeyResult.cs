/*
 * Data contract for the MN client's key-generation response, in the empty namespace; IsRequired on
 * all three members makes deserialization fail when any element is missing.
 */
using System.Runtime.Serialization;

namespace DRAREREX.Application.LicenseTool.Services.Client.ManualImpl
{
    [DataContract(Namespace = "")]
    public class GenerateKeyResult
    {
        [DataMember(IsRequired = true)]
        public string errorKey { get; set; }

        [DataMember(IsRequired = true)]
        public object[] errorParams { get; set; }
        
        [DataMember(IsRequired = true)]
        public byte[] key { get; set; }
    }
}
