/*
 * Shared helpers for the token-based command parsers. Token reads that fail are turned into an
 * InvalidTokenException carrying the error code and the offending token. A helper skips whatever
 * is left of the current command so that each parse call ends at a command boundary.
 */
using System;
using lorvivio.Interfaces;

namespace lorvivio.Parsers
{
    public class InvalidTokenException : Exception
    {
        /// <summary>
        /// The Message text is built from WrongToken, so callers that show only e.Message see the
        /// token, not ErrorCode.
        /// </summary>
        public InvalidTokenException(ETokenizerProcessResult errorCode, Token wrongToken)
        {
            ErrorCode = errorCode;
            WrongToken = wrongToken;
        }

        public ETokenizerProcessResult ErrorCode { get; private set; }

        public Token WrongToken { get; private set; }

        public override string Message
        {
            get
            {
                return string.Format("Wrong token found {0}", WrongToken);
            }
        }
    }

    public abstract class CommandParserBase : ICommandParser
    {
        public abstract ParsedCommandResult GetNextCommand(ITokenizer source);

        /// <summary>
        /// The EndOfCommand token is consumed as well, and a None token also stops the loop. Token
        /// status is not checked on this path.
        /// </summary>
        protected internal static void IterateToEndOfCommand(ITokenizer source)
        {
            Token token;
            do
            {
                token = source.GetNextToken();
            } while (token.TokenType != ETokenType.EndOfCommand && token.TokenType != ETokenType.None);
        }

        /// <summary>
        /// Every non-Ok status is reported as BrokenToken, whatever the tokenizer's actual status
        /// was.
        /// </summary>
        protected static Token GetNextToken(ITokenizer source)
        {
            var token = source.GetNextToken();
            if (token.Status != ETokenStatus.Ok)
            {
                throw new InvalidTokenException(ETokenizerProcessResult.BrokenToken, token);
            }

            return token;
        }
    }
}
