/*
 * Yields tokens one at a time, with escape-character handling that can be switched on or off.
 */
using lorvivio.Parsers;

namespace lorvivio.Interfaces
{
    public interface ITokenizer
    {
        Token GetNextToken();
        bool UseEscapeCharacters { get; set; }
    }
}
