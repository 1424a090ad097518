using System;
using lorvivio.Parsers;

namespace lorvivio.Interfaces
{
    /// <summary>
    /// A command a controller received; the handler executes it and leaves its result here
    /// (a null command is the end of the input).
    /// </summary>
    public class CommandReceivedEventArgs : EventArgs
    {
        public CommandReceivedEventArgs(ParsedCommandResult parsedCommand)
        {
            ParsedCommand = parsedCommand;
        }

        public ParsedCommandResult ParsedCommand { get; private set; }

        public CommandResult Result { get; set; }
    }
}
