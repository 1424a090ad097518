/*
 * Turns a key-generation response from either SOAP client implementation, AG or MN, into one
 * read-only, client-neutral object, so code above the client layer does not depend on which
 * implementation answered. Both public constructors pass errorKey, errorParams and key to the
 * private one unchanged, and the arrays are kept as the same references.
 */
using AG = DRAREREX.Application.LicenseTool.Services.Client.AutogenImpl;
using MN = DRAREREX.Application.LicenseTool.Services.Client.ManualImpl;

namespace DRAREREX.Application.LicenseTool.Services.Client
{
    public class GenerateKeyResult
    {
        public readonly string ErrorKey;
        public readonly object[] ErrorParams;
        public readonly byte[] Key;

        public GenerateKeyResult(AG::GenerateKeyResult generateKeyResult) 
            : this(generateKeyResult.errorKey, generateKeyResult.errorParams, generateKeyResult.key)
        {
        }

        public GenerateKeyResult(MN::GenerateKeyResult generateKeyResult)
            : this(generateKeyResult.errorKey, generateKeyResult.errorParams, generateKeyResult.key)
        {
        }

        private GenerateKeyResult(string errorKey, object[] errorParams, byte[] key)
        {
            ErrorKey = errorKey;
            ErrorParams = errorParams;
            Key = key;
        }
    }
}
