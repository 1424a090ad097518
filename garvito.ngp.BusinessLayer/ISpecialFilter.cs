
/*
 * A string key paired with an untyped object value.
 */
namespace garvito.ngp.BusinessLayer
{
    public interface ISpecialFilter
    {
        string Key { get; set; }
        object Value { get; set; }
    }
}
