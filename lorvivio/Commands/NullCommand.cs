using lorvivio.Interfaces;
using lorvivio.Parsers;

namespace lorvivio.Commands
{
    /// <summary>
    /// Stands for a command name that was not recognized. Executing it only returns an
    /// UnknownCommand result naming the parsed command.
    /// </summary>
    public class NullCommand : ICommand
    {
        readonly ParsedCommandResult _commandInfo;
        public NullCommand(ParsedCommandResult commandInfo)
        {
            _commandInfo = commandInfo;
        }

        public CommandResult Execute(IBusinessLayerProvider blProvider)
        {
            return new CommandResult(ECommandResult.UnknownCommand, string.Format("Unknown command '{0}' found", _commandInfo.CommandName));
        }
    }
}
