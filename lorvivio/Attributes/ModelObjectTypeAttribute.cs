/*
 * Attribute for classes that holds one Type, fixed when it is applied.
 */
using System;

namespace lorvivio.Attributes
{
    /// <summary>
    /// AllowMultiple defaults to false, so one per class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    class ModelObjectTypeAttribute : Attribute
    {
        public ModelObjectTypeAttribute(Type type) { Type = type; }
        public Type Type { get; private set; }
    }
}
