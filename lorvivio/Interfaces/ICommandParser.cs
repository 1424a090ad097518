/*
 * Reads the next parsed command from a token source.
 */
using lorvivio.Parsers;

namespace lorvivio.Interfaces
{
    public interface ICommandParser
    {
        ParsedCommandResult GetNextCommand( ITokenizer source );
    }
}
