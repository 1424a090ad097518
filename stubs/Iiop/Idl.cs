// Stand-in for IIOP.NET (Ch.Elca.Iiop.Idl): the attributes that the IDL-generated parts carry, the
// IIdlEntity marker and the repository-id lookup. Written from the repo's callers only.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Ch.Elca.Iiop.Idl
{
    /// <summary>Marks a type generated from IDL.</summary>
    public interface IIdlEntity { }

    public enum IdlTypeInterface { ConcreteInterface, AbstractInterface, LocalInterface }
    public enum IdlTypeObject { Any, AbstractBase, ValueBase }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RepositoryIDAttribute : Attribute
    {
        public RepositoryIDAttribute(string id) { Id = id; }
        public string Id { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class FromIdlNameAttribute : Attribute
    {
        public FromIdlNameAttribute(string idlName) { IdlName = idlName; }
        public string IdlName { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class IdlSequenceAttribute : Attribute
    {
        public IdlSequenceAttribute(long orderNr) { OrderNr = orderNr; }
        public IdlSequenceAttribute(long orderNr, long bound) : this(orderNr) { Bound = bound; }
        public long OrderNr { get; }
        public long Bound { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class IdlArrayAttribute : Attribute
    {
        public IdlArrayAttribute(long orderNr, int firstDimensionSize) { OrderNr = orderNr; FirstDimensionSize = firstDimensionSize; }
        public long OrderNr { get; }
        public int FirstDimensionSize { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class StringValueAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class WideCharAttribute : Attribute
    {
        public WideCharAttribute(bool isAllowed) { IsAllowed = isAllowed; }
        public bool IsAllowed { get; }
    }

    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class, AllowMultiple = false)]
    public sealed class IdlStructAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Struct, AllowMultiple = false)]
    public sealed class IdlUnionAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Enum, AllowMultiple = false)]
    public sealed class IdlEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ExplicitSerializationOrderedAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ExplicitSerializationOrderNrAttribute : Attribute
    {
        public ExplicitSerializationOrderNrAttribute(int orderNr) { OrderNr = orderNr; }
        public int OrderNr { get; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ThrowsIdlExceptionAttribute : Attribute
    {
        public ThrowsIdlExceptionAttribute(Type exceptionType) { ExceptionType = exceptionType; }
        public Type ExceptionType { get; }
    }

    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, AllowMultiple = false)]
    public sealed class InterfaceTypeAttribute : Attribute
    {
        public InterfaceTypeAttribute(IdlTypeInterface idlType) { IdlType = idlType; }
        public IdlTypeInterface IdlType { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class ObjectIdlTypeAttribute : Attribute
    {
        public ObjectIdlTypeAttribute(IdlTypeObject idlType) { IdlType = idlType; }
        public IdlTypeObject IdlType { get; }
    }

    /// <summary>Finds the CLR type generated for an IDL repository id among the loaded assemblies.</summary>
    public static class Repository
    {
        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        public static Type GetTypeForId(string repId)
        {
            lock (s_types)
            {
                Type found;
                if (s_types.TryGetValue(repId, out found))
                    return found;
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (Type t in types)
                    {
                        if (t != null && GetRepositoryId(t) == repId)
                        {
                            s_types[repId] = t;
                            return t;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>The type's RepositoryID attribute, or an id made from its full name.</summary>
        public static string GetRepositoryId(Type t)
        {
            var attr = (RepositoryIDAttribute)Attribute.GetCustomAttribute(t, typeof(RepositoryIDAttribute), false);
            return attr != null ? attr.Id : "IDL:" + t.FullName.Replace('.', '/').Replace('+', '/') + ":1.0";
        }
    }
}
