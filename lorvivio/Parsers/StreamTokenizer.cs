/*
 * Splits characters read from a stream into tokens: runs of id characters, '=', '.', ';', quoted
 * strings and bracketed indexers. Whitespace and '#' comments up to the line end are skipped.
 * GetNextToken reads one character at a time and passes it to the handler for the current state:
 * Normal, Group or Comment. Text gathers in _buffer and becomes a token when a character of
 * another type arrives, a group closes, or input ends. Inside a quoted or bracketed group, a
 * backslash escapes the next character only while UseEscapeCharacters is on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using lorvivio.Interfaces;

namespace lorvivio.Parsers
{
    public class StreamTokenizer : ITokenizer
    {
        private readonly StringBuilder _buffer = new StringBuilder();

        private readonly StreamReader _streamReader;
        /// <summary>
        /// Type of the previous character; buildToken uses it as the type of the token it emits.
        /// </summary>
        private ETokenType _lastSymbolType;
        private StreamTokenizerState _state;
        /// <summary>
        /// Quote or Indexer, the symbol type that must close the open group.
        /// </summary>
        private ETokenType _groupType;
        /// <summary>
        /// These characters count as Id along with letters and digits, so a-b:c/d reads as one
        /// token.
        /// </summary>
        private static readonly HashSet<char> _idCharSet = new HashSet<char> { '-', '_', ':', '/' };
        private bool _escapeCharSpotted = false;
        private bool _isUseEscapeCharacters;

        public StreamTokenizer(Stream stream)
        {
            _streamReader = new StreamReader(stream);
        }

        public Token GetNextToken()
        {
            int readResult = -1;
            Token returnedToken = null;

            while(returnedToken == null && (readResult = _streamReader.Read()) != -1)
            {
                var symbol = (char) readResult;

                ETokenType symbolType = getSymbolType(symbol);

                switch(_state)
                {
                    case StreamTokenizerState.Normal:
                        returnedToken = handleNormalState(symbol, symbolType);
                        break;

                    case StreamTokenizerState.Group:
                        returnedToken = handleGroupState(symbol, symbolType);
                        break;

                    case StreamTokenizerState.Comment:
                        returnedToken = handleCommentState(symbol);
                        break;
                }

                // Set after the handler so handlers still see the previous character's type.
                _lastSymbolType = symbolType;
            }

            // Input ended inside an unclosed quote or bracket, so the collected text is returned
            // marked Broken and the state is reset.
            if(returnedToken == null && _state == StreamTokenizerState.Group)
            {
                _escapeCharSpotted = false;
                _state = StreamTokenizerState.Normal;
                return buildToken(ETokenStatus.Broken);
            }

            // At end of input any leftover text is flushed. An empty buffer builds a None token
            // with empty value, which equals Token.None.
            return returnedToken ?? buildToken(ETokenStatus.Ok);
        }

        public bool UseEscapeCharacters
        {
            get { return _isUseEscapeCharacters; }
            set { _isUseEscapeCharacters = value; }
        }

        #region Private methods

        private Token handleNormalState(char symbol, ETokenType newSymbolType)
        {
            // A '#' ends any pending token and starts a comment.
            if(newSymbolType == ETokenType.Comment)
            {
                _state = StreamTokenizerState.Comment;
                return _buffer.Length > 0 ? buildToken(ETokenStatus.Ok) : null;
            }

            Token returnedToken = null;

            // An unescaped quote or bracket opens a group and flushes the text gathered before it,
            // so name[0] gives name, then the indexer.
            if((!_escapeCharSpotted) && ((newSymbolType == ETokenType.Quote) || (newSymbolType == ETokenType.Indexer)))
            {
                _state = StreamTokenizerState.Group;
                _groupType = newSymbolType;

                if(_buffer.Length > 0)
                    returnedToken = buildToken(ETokenStatus.Ok);

                return returnedToken;
            }
            else if(_buffer.Length > 0 && _lastSymbolType != ETokenType.None && _lastSymbolType != ETokenType.Separator && newSymbolType != _lastSymbolType)
            {
                returnedToken = buildToken(ETokenStatus.Ok);
            }

            // Whitespace is never stored; it only separates tokens.
            if(newSymbolType != ETokenType.Separator)
                _buffer.Append(symbol);

            return returnedToken;
        }

        private Token handleGroupState(char symbol, ETokenType newSymbolType)
        {
            // '[' and ']' share one type, so either one closes a bracket group, just as a second
            // '"' closes a quote.
            if(newSymbolType == _groupType && (!_escapeCharSpotted))
            {
                // Set before buildToken so a quoted group becomes a String token; GetNextToken
                // overwrites it afterwards with the closing symbol's type.
                _lastSymbolType = convertTokenType(_groupType);
                _state = StreamTokenizerState.Normal;
                return buildToken(ETokenStatus.Ok);
            }
            
            // The backslash itself is dropped, and the next character is taken literally, even a
            // quote.
            if (UseEscapeCharacters && !_escapeCharSpotted && symbol == '\\')
            {
                _escapeCharSpotted = true;
                return null;
            }

            _escapeCharSpotted = false;

            // A line break inside a group ends it as a Broken token, and the line break is
            // discarded.
            if(isNewLineCharacter(symbol))
            {
                _escapeCharSpotted = false;
                _state = StreamTokenizerState.Normal;
                return buildToken(ETokenStatus.Broken);
            }

            _buffer.Append(symbol);

            return null;
        }

        private Token handleCommentState(char symbol)
        {
            // Only a line break ends a comment; nothing inside it is kept.
            if(isNewLineCharacter(symbol))
                _state = StreamTokenizerState.Normal;

            return null;
        }

        private static bool isNewLineCharacter(char symbol)
        {
            return symbol == '\r' || symbol == '\n';
        }

        private ETokenType getSymbolType(char symbol)
        {
            if(char.IsLetterOrDigit(symbol) || _idCharSet.Contains(symbol))
                return ETokenType.Id;

            if(symbol == '=')
                return ETokenType.Equals;

            if(symbol == '"')
                return ETokenType.Quote;

            if (symbol == '[' || symbol == ']')
                return ETokenType.Indexer;

            if(symbol == ';')
                return ETokenType.EndOfCommand;

            if(symbol == '.')
                return ETokenType.Dot;

            if(symbol == '#')
                return ETokenType.Comment;

            if(char.IsSeparator(symbol) || char.IsWhiteSpace(symbol))
                return ETokenType.Separator;

            // Other characters, such as ',' or '+', have type None.
            return ETokenType.None;
        }

        private ETokenType convertTokenType(ETokenType type)
        {
            if(type == ETokenType.Quote)
                return ETokenType.String;

            return type;
        }

        private Token buildToken(ETokenStatus status)
        {
            string value = _buffer.ToString();
            _buffer.Clear();

            // An empty value gets type None unless the last type is String, so "" still yields a
            // String token with empty value and is not taken for Token.None.
            return new Token(string.IsNullOrEmpty(value) && _lastSymbolType != ETokenType.String ? ETokenType.None : _lastSymbolType, value, status);
        }

        #endregion
    } 
}
