/*
 * Turns a token stream into one ParsedCommandResult shaped as an object type followed by
 * name=value pairs and ended by ';'. GetNextCommand pulls tokens and dispatches them by type to
 * handleId and handleEquals. These build the current parameter name piece by piece, covering
 * dotted parts and bracketed indexers, in shared fields. When a value arrives after '=', it is
 * filed as ObjectId, ParentId, Host or a general parameter. _lastToken carries the previous token
 * between steps so each handler can tell where it is. The parser switches the tokenizer's escape
 * handling on for the value after '=' and off again once that value is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using lorvivio.Interfaces;

namespace lorvivio.Parsers
{
    public class CrudCommandParser : CommandParserBase
    {
        private const string PROP_OBJECT_ID = "objectid";
        private const string PROP_PARENT_ID = "parentid";
        private const string PROP_HOST = "host";
        private const string PROP_FILE_PATH = "File";

        /// <summary>
        /// Values of these names are read with escape handling off, so the tokenizer keeps a
        /// backslash as text. The lookup uses the descriptor's string form with the default,
        /// case-sensitive comparer, so "File" must match exactly.
        /// </summary>
        private static readonly HashSet<string> NON_ESCAPE_PROP_IDS = new HashSet<string>
            {
                PROP_OBJECT_ID, PROP_PARENT_ID, PROP_FILE_PATH
            };

        /// <summary>
        /// One result object per parser instance; every call to GetNextCommand fills and returns
        /// this same object.
        /// </summary>
        protected readonly ParsedCommandResult _result;
        protected ParameterNameElement _currentParameterName;
        private Token _lastToken = Token.None;
        /// <summary>
        /// Collects the finished parts of a dotted name. For a.b[2]=x it holds a, then b with
        /// indexer 2 once '=' is seen.
        /// </summary>
        private ParameterNameDescriptor _currentParameterNameDescriptor = new ParameterNameDescriptor();

        public CrudCommandParser(string command)
        {
            _result = new ParsedCommandResult();
            _result.CommandName = command;
        }

        public override ParsedCommandResult GetNextCommand(ITokenizer source)
        {
            // Only _lastToken is reset; the partly built name and _result carry over from an
            // earlier call.
            _lastToken = Token.None;
            Token token;

            // The loop ends when a token equal to Token.None, meaning type None with an empty
            // value, comes back.
            while (!(token = GetNextToken(source)).Equals(Token.None))
            {
                ETokenizerProcessResult resultCode = ETokenizerProcessResult.Ok;

                // Token types not listed, such as Dot, pass with Ok and are only remembered in
                // _lastToken, where handleId looks for them.
                switch (token.TokenType)
                {
                    case ETokenType.EndOfCommand:
                        resultCode = getErrorCode();
                        // A ';' before any object type gives null rather than an error, because
                        // buildCommandInfoOrThrow checks the type before the error code.
                        return buildCommandInfoOrThrow(resultCode);
                    case ETokenType.Indexer:
                    case ETokenType.Id:
                    case ETokenType.String:
                        resultCode = handleId(token, source);
                        break;
                    case ETokenType.Equals:
                        resultCode = handleEquals(token, source);
                        break;
                }

                _lastToken = token;
                // _lastToken is set first so the exception reports the offending token.
                checkForErrorsAndThrow(resultCode);
            }

            // Input that ends without ';' still yields the result once an object type was read.
            return buildCommandInfoOrThrow(getErrorCode());
        }

        private void checkForErrorsAndThrow(ETokenizerProcessResult resultCode)
        {
            if (resultCode != ETokenizerProcessResult.Ok)
                throw new InvalidTokenException(resultCode, _lastToken);
        }

        private ParsedCommandResult buildCommandInfoOrThrow(ETokenizerProcessResult resultCode)
        {
            if (string.IsNullOrEmpty(_result.ObjectType))
                return null;

            checkForErrorsAndThrow(resultCode);
            return _result;
        }

        private ETokenizerProcessResult handleId(Token token, ITokenizer source)
        {
            // The first Id, Indexer or String token becomes the lower-cased object type, e.g.
            // "User" becomes "user".
            if (string.IsNullOrEmpty(_result.ObjectType))
            {
                _result.ObjectType = token.Value.ToLower();
            }
            else if (_currentParameterName == null && token.TokenType == ETokenType.Id)
            {
                // Only an Id token can start a parameter name.
                _currentParameterName = new ParameterNameElement(null, null);
                fillCurrentParameterNameElement(token);
            }
            else if (_currentParameterName != null && _lastToken.TokenType == ETokenType.Dot)
            {
                // After a dot the previous part is complete, so it moves to the descriptor and a
                // new part begins. For a.b, a is stored and b is started.
                _currentParameterNameDescriptor.ParsedName.Add(_currentParameterName);
                _currentParameterName = new ParameterNameElement(null, null);
                fillCurrentParameterNameElement(token);
            }
            else if (_currentParameterName != null && _lastToken.TokenType == ETokenType.Id && token.TokenType == ETokenType.Indexer)
            {
                // An indexer right after an Id attaches to that part, e.g. tags[0] sets Indexer
                // "0" on tags.
                fillCurrentParameterNameElement(token);
            }
            else if (_lastToken.TokenType == ETokenType.Equals)
            {
                // A value right after '=' is filed, then the name state is reset. Escapes are
                // switched off again so they apply only to this one value.
                fillParsedParameter(token.Value);
                _currentParameterNameDescriptor = new ParameterNameDescriptor();
                _currentParameterName = null;
                source.UseEscapeCharacters = false;
            }
            else if (_currentParameterName == null && _result.Parameters.Any() && token.TokenType == ETokenType.String)
            {
                // A further String right after a completed value is joined to the last general
                // parameter, e.g. name="a" "b" gives "ab".
                _result.Parameters.Last().Value += token.Value;
            }
            else
            {
                // Any other order, such as two names in a row, is reported as a missing '='.
                return ETokenizerProcessResult.MissingEquals;
            }

            return ETokenizerProcessResult.Ok;
        }

        private ETokenizerProcessResult handleEquals(Token token, ITokenizer source)
        {
            // Without an object type this returns MissingObjectId, which GetNextCommand then
            // throws.
            ETokenizerProcessResult result = getErrorCode();
            if (result == ETokenizerProcessResult.Ok && _currentParameterName == null)
            {
                return ETokenizerProcessResult.MissingParameterName;
            }

            // The current part is the last one of the name, so the descriptor is complete here.
            _currentParameterNameDescriptor.ParsedName.Add(_currentParameterName);
            source.UseEscapeCharacters = !NON_ESCAPE_PROP_IDS.Contains(_currentParameterNameDescriptor.ToString());
            return result;
        }

        private ETokenizerProcessResult getErrorCode()
        {
            if (string.IsNullOrEmpty(_result.ObjectType))
            {
                return ETokenizerProcessResult.MissingObjectId;
            }

            return ETokenizerProcessResult.Ok;
        }

        private void fillCurrentParameterNameElement(Token token)
        {
            // Id and String tokens give the part's name, with "id" and "pid" mapped by
            // convertPropertyName. Indexer tokens give its index text.
            if (token.TokenType == ETokenType.Id || token.TokenType == ETokenType.String)
            {
                _currentParameterName.Name = convertPropertyName(token.Value);
                return;
            }

            if (token.TokenType == ETokenType.Indexer)
                _currentParameterName.Indexer = token.Value;
        }

        private void fillParsedParameter(string value)
        {
            // Only the last name part is checked, lower-cased, so "ID", "ObjectId" and a.host land
            // in ObjectId or Host rather than in Parameters.
            switch (_currentParameterName.Name.ToLower())
            {
                case PROP_OBJECT_ID:
                    _result.ObjectId = value;
                    break;
                case PROP_PARENT_ID:
                    _result.ParentId = value;
                    break;
                case PROP_HOST:
                    _result.Host = value;
                    break;
                default:
                    _result.Parameters.Add(new ParameterDescriptor(_currentParameterNameDescriptor, value));
                    break;
            }
        }

        private static string convertPropertyName(string name)
        {
            if (name.Equals("pid", StringComparison.OrdinalIgnoreCase))
                return PROP_PARENT_ID;

            if (name.Equals("id", StringComparison.OrdinalIgnoreCase))
                return PROP_OBJECT_ID;

            return name;
        }

    }
}
