/*
 * Creates a tokenizer that reads from a given stream.
 */
using System.IO;

namespace lorvivio.Interfaces
{
    public interface ITokenizerFactory
    {
        ITokenizer CreateTokenizer( Stream stream );
    }
}
