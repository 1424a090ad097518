/*
 * Attribute that tags a field or property with a GUID; the constructor parses the string, so a
 * malformed id throws when the attribute is instantiated.
 */
using System;

namespace lorvivio.Attributes
{
    [AttributeUsage( AttributeTargets.Property | AttributeTargets.Field )]
    public class OperationIdAttribute : Attribute
    {
        public OperationIdAttribute( string id )
        {
            Id = new Guid( id );
        }

        public Guid Id { get; private set; }
    }
}
