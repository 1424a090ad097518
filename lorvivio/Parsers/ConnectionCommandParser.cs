/*
 * "connect" expects a host, given as an identifier or a string, right after the command word, then
 * lets CrudCommandParser parse the rest. "disconnect" skips its remaining tokens and returns just
 * the command name.
 */
using System;

namespace lorvivio.Parsers
{
    /// <summary>
    /// connect command is parsed just like some crud command, but the additional host token should also be processed
    /// </summary>
    public class ConnectionCommandParser : CrudCommandParser
    {
        public ConnectionCommandParser(string command) : base(command)
        {
        }

        public override ParsedCommandResult GetNextCommand(Interfaces.ITokenizer source)
        {
            if (_result.CommandName == "disconnect") //disconnect is crud-corresponding command that does not require additional parameters
            {
                IterateToEndOfCommand(source);
                return _result;
            }

            var token = GetNextToken(source);

            if (token.TokenType == ETokenType.Id || token.TokenType == ETokenType.String)
            {
                _result.Host = token.Value;
            }
            else
            {
                // Any other token type, including end of command, is rejected as MissingHost.
                throw new InvalidTokenException(ETokenizerProcessResult.MissingHost, token);
            }

            _result.ObjectType = "fake_object_type"; //we should avoid empty ObjectType to be handled as a spare token
            var result = base.GetNextCommand(source);
            // The placeholder is cleared once the base parser has consumed the remaining tokens,
            // leaving ObjectType null on _result.
            _result.ObjectType = null;
            return result;
        }
    }
}
