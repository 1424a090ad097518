/*
 * Result codes for token processing: Ok, a named missing part, or a broken token.
 */
namespace lorvivio.Parsers
{
    public enum ETokenizerProcessResult
    {
        Ok,
        MissingObjectId,
        MissingEquals,
        MissingParameterName,
        MissingHost,
        BrokenToken
    }
}
