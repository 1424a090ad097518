
/*
 * Condition data: a source name and a text string.
 */
namespace garvito.ngp.BusinessLayer
{
    public interface ITextEventCondition
    {
        string Source { get; set; }
        string Text { get; set; }
    }
}
