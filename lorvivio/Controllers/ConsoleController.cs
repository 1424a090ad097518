using System;
using lorvivio.Interfaces;
using lorvivio.Parsers;
using lorvivio.Utility;

namespace lorvivio.Controllers
{
    /// <summary>
    /// Reads ';'-terminated statements from standard input ('#' starts a comment to the end of the line),
    /// hands each to the tool and prints its result, and its data as JSON. A statement the parser refuses
    /// is reported and skipped. It ends with the input, 'exit' or a critical error.
    /// </summary>
    public class ConsoleController : IController
    {
        private readonly ICommandParser _parser;
        private readonly ITokenizerFactory _tokenizerFactory;
        private readonly bool _ignoreErrDuringUpdateParams;

        public ConsoleController(ICommandParser parser, ITokenizerFactory tokenizerFactory, bool ignoreErrDuringUpdateParams)
        {
            _parser = parser;
            _tokenizerFactory = tokenizerFactory;
            _ignoreErrDuringUpdateParams = ignoreErrDuringUpdateParams;
        }

        public event EventHandler<CommandReceivedEventArgs> CommandReceived;

        public void Run()
        {
            var tokenizer = _tokenizerFactory.CreateTokenizer(Console.OpenStandardInput());
            while (true)
            {
                ParsedCommandResult command;
                try
                {
                    command = _parser.GetNextCommand(tokenizer);
                }
                catch (InvalidTokenException e)
                {
                    Console.WriteLine("Error: {0}: {1}", e.ErrorCode, e.Message);
                    // the rest of the refused statement, unless the parser stopped at its end
                    if (e.WrongToken.TokenType != ETokenType.EndOfCommand && e.WrongToken.TokenType != ETokenType.None)
                    {
                        CommandParserBase.IterateToEndOfCommand(tokenizer);
                    }
                    continue;
                }

                if (command != null)
                {
                    command.IgnoreErrDuringUpdateParams = _ignoreErrDuringUpdateParams;
                }
                var eventArgs = new CommandReceivedEventArgs(command);
                var handler = CommandReceived;
                if (handler != null)
                {
                    handler(this, eventArgs);
                }
                var result = eventArgs.Result ?? new CommandResult(ECommandResult.Finished);
                if (command != null)
                {
                    print(command, result);
                }
                if (result.Result == ECommandResult.Finished || result.Result == ECommandResult.CriticalError)
                {
                    return;
                }
            }
        }

        private static void print(ParsedCommandResult command, CommandResult result)
        {
            Console.WriteLine(string.IsNullOrEmpty(result.Message) ? "{0}: {1}" : "{0}: {1}: {2}", command.CommandName, result.Result, result.Message);
            if (result.Data != null)
            {
                Console.WriteLine(JsonSerializaion.Serialize(result.Data));
            }
        }
    }
}
