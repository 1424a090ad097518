/*
 * Marker attribute for classes; it has no members, so only its presence on a class can matter.
 */
using System;

namespace lorvivio.Attributes
{
    [AttributeUsage( AttributeTargets.Class )]
    class AllowEmptyParameterList : Attribute
    { }
}
