/*
 * Exposes through MEF a factory that wraps each given stream in a new StreamTokenizer on every
 * call.
 */
using System.ComponentModel.Composition;
using System.IO;

using lorvivio.Parsers;
using lorvivio.Interfaces;

namespace lorvivio.Factories
{
    [Export(typeof(ITokenizerFactory))]
    public class TokenizerFactory : ITokenizerFactory
    {
        public ITokenizer CreateTokenizer(Stream stream)
        {
            return new StreamTokenizer(stream);
        }
    }
}
