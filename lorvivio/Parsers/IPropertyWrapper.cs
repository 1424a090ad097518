/*
 * Sets a property from a string and reports whether the value was accepted.
 */
namespace lorvivio.Parsers
{
    interface IPropertyWrapper
    {
        bool SetValue( string propertyValue );
    }
}
