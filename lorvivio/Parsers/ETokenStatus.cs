/*
 * Whether a token was read intact or is broken.
 */
namespace lorvivio.Parsers
{
    public enum ETokenStatus
    {
        Ok,
        Broken
    }
}
