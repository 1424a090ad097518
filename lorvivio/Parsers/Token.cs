/*
 * Immutable token carrying a type, text and an Ok or Broken status. Its equality is what
 * CrudCommandParser relies on to stop at Token.None.
 */
using System;

namespace lorvivio.Parsers
{
    public class Token
    {
        /// <summary>
        /// Sentinel with type None and an empty value.
        /// </summary>
        public static readonly Token None = new Token(ETokenType.None, string.Empty);

        public Token(ETokenType tokenType, string value, ETokenStatus status = ETokenStatus.Ok)
        {
            TokenType = tokenType;
            Value = value;
            Status = status;
        }

        public string Value { get; private set; }

        public ETokenType TokenType { get; private set; }

        public ETokenStatus Status { get; private set; }

        public override bool Equals(object obj)
        {
            var tokenToCompare = obj as Token;

            // Status is not compared, so a Broken token equals an Ok one with the same type and
            // text; text is compared ordinally.
            return tokenToCompare != null && TokenType == tokenToCompare.TokenType &&
                   Value.Equals(tokenToCompare.Value, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            // Uses the same two fields as Equals, keeping hashes consistent with equality.
            return TokenType.GetHashCode() ^ Value.GetHashCode();
        }

        public override string ToString()
        {
            // Gives, for example, Id:'name'.
            return $"{TokenType}:'{Value}'";
        }
    }
}
