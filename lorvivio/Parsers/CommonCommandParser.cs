/*
 * Reads tokens until the first identifier and dispatches on the lowercased command word. CRUD,
 * backup, restore, bind and unbind go to CrudCommandParser, and connect and disconnect go to
 * ConnectionCommandParser; each continues from the same tokenizer position. Any other word yields
 * a result with only that name after its remaining tokens are discarded. If the stream ends with
 * no identifier, the rest is skipped and null is returned.
 */
using System.ComponentModel.Composition;
using lorvivio.Interfaces;

namespace lorvivio.Parsers
{
    [Export(typeof(ICommandParser))]
    public class CommonCommandParser : CommandParserBase
    {
        public override ParsedCommandResult GetNextCommand(ITokenizer source)
        {
            // Escape characters are switched off on the shared tokenizer, and the sub-parsers
            // inherit that setting.
            source.UseEscapeCharacters = false;
            Token token;
            // Tokens before the first Id are skipped, and a token with a non-Ok status throws
            // InvalidTokenException through GetNextToken.
            while (!(token = GetNextToken(source)).Equals(Token.None))
            {
                if (token.TokenType == ETokenType.Id)
                {
                    var command = token.Value.ToLower();
                    switch (command)
                    {
                        case "create":
                        case "update":
                        case "list":
                        case "delete":
                        case "backup":
                        case "restore":
                        case "bind":
                        case "unbind":
                            {
                                var parser = new CrudCommandParser(command);
                                return parser.GetNextCommand(source);
                            }
                        case "connect":
                        case "disconnect":
                            {
                                var parser = new ConnectionCommandParser(command);
                                return parser.GetNextCommand(source);
                            }
                        default:
                            // Unrecognised words are not rejected here; skipping to the end of the
                            // command lets the next call start cleanly at the following command.
                            IterateToEndOfCommand(source);
                            return new ParsedCommandResult { CommandName = command };

                    }
                }
            }

            IterateToEndOfCommand(source);
            return null;
        }
    }
}
