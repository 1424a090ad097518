/*
 * Builds a command from a parsed description; start replication uses it for update and flush.
 */
using lorvivio.Parsers;

namespace lorvivio.Interfaces
{
    public interface ICommandFactory
    {
        ICommand CreateCommand( ParsedCommandResult commandInfo );
    }
}
