/*
 * Tokenizer modes: normal, inside a group, or inside a comment.
 */
namespace lorvivio.Parsers
{
    enum StreamTokenizerState
    {
        Normal,
        Group,
        Comment
    }
}
