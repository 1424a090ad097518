using lorvivio.Interfaces;

namespace lorvivio.Commands
{
    /// <summary>
    /// Holds a command name and an error message given at construction. Executing it only returns
    /// an Error result that combines the two.
    /// </summary>
    class ReportErrorCommand : ICommand
    {
        private readonly string _commandName;
        private readonly string _message;

        public ReportErrorCommand(string commandName, string message)
        {
            _commandName = commandName;
            _message = message;
        }

        public CommandResult Execute(IBusinessLayerProvider blProvider)
        {
            return new CommandResult(ECommandResult.Error,
                string.Format("Error while executing command {0}: {1}", _commandName, _message));
        }
    }
}
