/*
 * Kinds of token a tokenizer can return, with None as value 0.
 */
namespace lorvivio.Parsers
{
    public enum ETokenType
    {
        None,
        EndOfCommand,
        Quote,
        Indexer,
        Dot,
        Id,
        Equals,
        Separator,
        String,
        Comment
    }
}
