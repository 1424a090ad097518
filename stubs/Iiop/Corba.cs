// Stand-in for IIOP.NET (omg.org.CORBA): system exceptions, type codes, Any and the ORB services the repo
// calls. Type codes are built from the CLR types of the IDL parts by reflection on their IDL attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Serialization;
using Ch.Elca.Iiop.Idl;

namespace omg.org.CORBA
{
    public enum CompletionStatus { Completed_Yes, Completed_No, Completed_MayBe }

    [Serializable]
    public abstract class AbstractCORBASystemException : Exception
    {
        protected AbstractCORBASystemException(int minor, CompletionStatus status)
            : this("CORBA system exception", minor, status) { }
        protected AbstractCORBASystemException(string reason, int minor, CompletionStatus status) : base(reason)
        {
            Minor = minor;
            Status = status;
        }
        protected AbstractCORBASystemException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Minor = info.GetInt32("minor");
            Status = (CompletionStatus)info.GetValue("status", typeof(CompletionStatus));
        }
        public int Minor { get; }
        public CompletionStatus Status { get; }
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("minor", Minor);
            info.AddValue("status", Status);
        }
    }

    [Serializable] public class BAD_OPERATION : AbstractCORBASystemException
    {
        public BAD_OPERATION(int minor, CompletionStatus status) : base("BAD_OPERATION", minor, status) { }
        protected BAD_OPERATION(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    [Serializable] public class BAD_PARAM : AbstractCORBASystemException
    {
        public BAD_PARAM(int minor, CompletionStatus status) : base("BAD_PARAM", minor, status) { }
        public BAD_PARAM(int minor, CompletionStatus status, string reason) : base(reason, minor, status) { }
        protected BAD_PARAM(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    [Serializable] public class TRANSIENT : AbstractCORBASystemException
    {
        public TRANSIENT(int minor, CompletionStatus status) : base("TRANSIENT", minor, status) { }
        public TRANSIENT(int minor, CompletionStatus status, string reason) : base(reason, minor, status) { }
        protected TRANSIENT(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    [Serializable] public class COMM_FAILURE : AbstractCORBASystemException
    {
        public COMM_FAILURE(int minor, CompletionStatus status) : base("COMM_FAILURE", minor, status) { }
        protected COMM_FAILURE(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    [Serializable] public class OBJECT_NOT_EXIST : AbstractCORBASystemException
    {
        public OBJECT_NOT_EXIST(int minor, CompletionStatus status) : base("OBJECT_NOT_EXIST", minor, status) { }
        protected OBJECT_NOT_EXIST(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    [Serializable] public class TIMEOUT : AbstractCORBASystemException
    {
        public TIMEOUT(int minor, CompletionStatus status) : base("TIMEOUT", minor, status) { }
        protected TIMEOUT(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    public enum TCKind
    {
        tk_null, tk_void, tk_short, tk_long, tk_ushort, tk_ulong, tk_float, tk_double, tk_boolean, tk_char,
        tk_octet, tk_any, tk_TypeCode, tk_Principal, tk_objref, tk_struct, tk_union, tk_enum, tk_string,
        tk_sequence, tk_array, tk_alias, tk_except, tk_longlong, tk_ulonglong, tk_longdouble, tk_wchar,
        tk_wstring, tk_fixed, tk_value, tk_value_box, tk_native, tk_abstract_interface, tk_local_interface
    }

    [Serializable]
    public class StructMember
    {
        public StructMember(string name, TypeCode type) { this.name = name; this.type = type; }
        public string name;
        public TypeCode type;
    }

    /// <summary>A CORBA type code: kind, repository id and name, members, content and bound.</summary>
    [Serializable]
    public sealed class TypeCode
    {
        private readonly TCKind _kind;
        private readonly string _id, _name;
        internal string[] MemberNames = new string[0];
        internal TypeCode[] MemberTypes = new TypeCode[0];
        internal TypeCode Content;
        internal int Length;
        internal bool Recursive;

        internal TypeCode(TCKind kind, string id = "", string name = "")
        {
            _kind = kind;
            _id = id ?? "";
            _name = name ?? "";
        }

        public TCKind kind() { return _kind; }
        public string id() { return _id; }
        public string name() { return _name; }
        public int member_count() { return MemberNames.Length; }
        public string member_name(int index) { return MemberNames[index]; }
        public TypeCode member_type(int index) { return MemberTypes[index]; }
        public TypeCode content_type()
        {
            if (Content == null) throw new BAD_OPERATION(0, CompletionStatus.Completed_No);
            return Content;
        }
        public int length() { return Length; }

        public bool equal(TypeCode other)
        {
            return equal(other, new HashSet<TypeCode>());
        }

        private bool equal(TypeCode other, HashSet<TypeCode> seen)
        {
            if (other == null || other._kind != _kind || other._id != _id || other.Length != Length
                || other.MemberNames.Length != MemberNames.Length)
                return false;
            if (!seen.Add(this))
                return true;
            for (int i = 0; i < MemberNames.Length; i++)
            {
                if (MemberNames[i] != other.MemberNames[i])
                    return false;
                if (i < MemberTypes.Length && !MemberTypes[i].equal(other.MemberTypes[i], seen))
                    return false;
            }
            return Content == null ? other.Content == null : Content.equal(other.Content, seen);
        }

        public override string ToString()
        {
            return _id.Length > 0 ? _id : _kind.ToString();
        }
    }

    /// <summary>A value together with its type code.</summary>
    [Serializable]
    public class Any
    {
        private readonly object _value;
        private readonly TypeCode _type;

        public Any(object value) : this(value, OrbServices.GetSingleton().create_tc_for(value)) { }

        public Any(object value, TypeCode type)
        {
            _value = value;
            _type = type;
        }

        public object Value { get { return _value; } }
        public TypeCode Type { get { return _type; } }

        public override string ToString() { return Convert.ToString(_value); }
    }

    /// <summary>The ORB's services: object references as strings, type codes, type checks.</summary>
    public sealed class OrbServices
    {
        private static readonly OrbServices s_singleton = new OrbServices();
        private readonly Dictionary<Type, TypeCode> _typeCodes = new Dictionary<Type, TypeCode>();

        private OrbServices() { }

        public static OrbServices GetSingleton() { return s_singleton; }

        /// <summary>The char sets for narrow and wide strings; the Remoting transport carries UTF-16 always.</summary>
        public void OverrideDefaultCharSets(Ch.Elca.Iiop.Services.CharSet charSet, Ch.Elca.Iiop.Services.WCharSet wcharSet)
        {
            CharSet = charSet;
            WCharSet = wcharSet;
        }
        public Ch.Elca.Iiop.Services.CharSet CharSet { get; private set; } = Ch.Elca.Iiop.Services.CharSet.LATIN1;
        public Ch.Elca.Iiop.Services.WCharSet WCharSet { get; private set; } = Ch.Elca.Iiop.Services.WCharSet.UTF16;

        public string object_to_string(object obj)
        {
            return Ch.Elca.Iiop.ObjectReferences.ToIor(obj);
        }

        public object string_to_object(string ior)
        {
            return Ch.Elca.Iiop.ObjectReferences.FromString(ior, typeof(MarshalByRefObject));
        }

        public bool is_a(object proxy, Type type)
        {
            return proxy != null && type.IsInstanceOfType(proxy);
        }

        public bool is_a(object proxy, string repId)
        {
            Type t = Repository.GetTypeForId(repId);
            return t != null && is_a(proxy, t);
        }

        public TypeCode create_null_tc() { return new TypeCode(TCKind.tk_null); }
        public TypeCode create_void_tc() { return new TypeCode(TCKind.tk_void); }
        public TypeCode create_any_tc() { return new TypeCode(TCKind.tk_any); }
        public TypeCode create_boolean_tc() { return new TypeCode(TCKind.tk_boolean); }
        public TypeCode create_char_tc() { return new TypeCode(TCKind.tk_char); }
        public TypeCode create_wchar_tc() { return new TypeCode(TCKind.tk_wchar); }
        public TypeCode create_octet_tc() { return new TypeCode(TCKind.tk_octet); }
        public TypeCode create_short_tc() { return new TypeCode(TCKind.tk_short); }
        public TypeCode create_ushort_tc() { return new TypeCode(TCKind.tk_ushort); }
        public TypeCode create_long_tc() { return new TypeCode(TCKind.tk_long); }
        public TypeCode create_ulong_tc() { return new TypeCode(TCKind.tk_ulong); }
        public TypeCode create_longlong_tc() { return new TypeCode(TCKind.tk_longlong); }
        public TypeCode create_ulonglong_tc() { return new TypeCode(TCKind.tk_ulonglong); }
        public TypeCode create_float_tc() { return new TypeCode(TCKind.tk_float); }
        public TypeCode create_double_tc() { return new TypeCode(TCKind.tk_double); }
        public TypeCode create_typecode_tc() { return new TypeCode(TCKind.tk_TypeCode); }
        public TypeCode create_string_tc(int bound) { return new TypeCode(TCKind.tk_string) { Length = bound }; }
        public TypeCode create_wstring_tc(int bound) { return new TypeCode(TCKind.tk_wstring) { Length = bound }; }

        public TypeCode create_sequence_tc(int bound, TypeCode elementType)
        {
            return new TypeCode(TCKind.tk_sequence) { Length = bound, Content = elementType };
        }

        public TypeCode create_array_tc(int length, TypeCode elementType)
        {
            return new TypeCode(TCKind.tk_array) { Length = length, Content = elementType };
        }

        public TypeCode create_alias_tc(string id, string name, TypeCode originalType)
        {
            return new TypeCode(TCKind.tk_alias, id, name) { Content = originalType };
        }

        public TypeCode create_enum_tc(string id, string name, string[] members)
        {
            return new TypeCode(TCKind.tk_enum, id, name) { MemberNames = members };
        }

        public TypeCode create_interface_tc(string id, string name)
        {
            return new TypeCode(TCKind.tk_objref, id, name);
        }

        public TypeCode create_struct_tc(string id, string name, StructMember[] members)
        {
            return WithMembers(new TypeCode(TCKind.tk_struct, id, name), members);
        }

        public TypeCode create_exception_tc(string id, string name, StructMember[] members)
        {
            return WithMembers(new TypeCode(TCKind.tk_except, id, name), members);
        }

        /// <summary>A placeholder for the struct or exception of this id that encloses it; creating that one resolves it.</summary>
        public TypeCode create_recursive_tc(string id)
        {
            return new TypeCode(TCKind.tk_null, id) { Recursive = true };
        }

        private static TypeCode WithMembers(TypeCode tc, StructMember[] members)
        {
            tc.MemberNames = members.Select(m => m.name).ToArray();
            var seen = new HashSet<TypeCode>();
            tc.MemberTypes = members.Select(m => Resolved(m.type, tc, seen)).ToArray();
            return tc;
        }

        /// <summary>The type, with each placeholder of tc's id in its contents and members replaced by tc.</summary>
        private static TypeCode Resolved(TypeCode type, TypeCode tc, HashSet<TypeCode> seen)
        {
            if (type.Recursive && type.id() == tc.id())
                return tc;
            if (!seen.Add(type))
                return type;
            if (type.Content != null)
                type.Content = Resolved(type.Content, tc, seen);
            for (int i = 0; i < type.MemberTypes.Length; i++)
                type.MemberTypes[i] = Resolved(type.MemberTypes[i], tc, seen);
            return type;
        }

        public TypeCode create_tc_for(object value)
        {
            return value == null ? create_null_tc() : create_tc_for_type(value.GetType());
        }

        public TypeCode create_tc_for_type(Type type)
        {
            lock (_typeCodes)
            {
                return TypeCodeFor(type, false);
            }
        }

        /// <summary>The CLR type a type code stands for; null where none is loaded.</summary>
        public Type get_type_for_tc(TypeCode tc)
        {
            switch (tc.kind())
            {
                case TCKind.tk_null: case TCKind.tk_void: return null;
                case TCKind.tk_boolean: return typeof(bool);
                case TCKind.tk_char: case TCKind.tk_wchar: return typeof(char);
                case TCKind.tk_octet: return typeof(byte);
                case TCKind.tk_short: return typeof(short);
                case TCKind.tk_ushort: return typeof(ushort);
                case TCKind.tk_long: return typeof(int);
                case TCKind.tk_ulong: return typeof(uint);
                case TCKind.tk_longlong: return typeof(long);
                case TCKind.tk_ulonglong: return typeof(ulong);
                case TCKind.tk_float: return typeof(float);
                case TCKind.tk_double: return typeof(double);
                case TCKind.tk_string: case TCKind.tk_wstring: return typeof(string);
                case TCKind.tk_any: return typeof(object);
                case TCKind.tk_TypeCode: return typeof(TypeCode);
                case TCKind.tk_sequence:
                case TCKind.tk_array:
                    Type element = get_type_for_tc(tc.content_type());
                    return element == null ? null : element.MakeArrayType();
                case TCKind.tk_alias:
                    return Repository.GetTypeForId(tc.id()) ?? get_type_for_tc(tc.content_type());
                default:
                    return Repository.GetTypeForId(tc.id());
            }
        }

        private TypeCode TypeCodeFor(Type type, bool narrowString)
        {
            if (type == typeof(void)) return create_void_tc();
            if (type == typeof(bool)) return create_boolean_tc();
            if (type == typeof(byte) || type == typeof(sbyte)) return create_octet_tc();
            if (type == typeof(short)) return create_short_tc();
            if (type == typeof(ushort)) return create_ushort_tc();
            if (type == typeof(int)) return create_long_tc();
            if (type == typeof(uint)) return create_ulong_tc();
            if (type == typeof(long)) return create_longlong_tc();
            if (type == typeof(ulong)) return create_ulonglong_tc();
            if (type == typeof(float)) return create_float_tc();
            if (type == typeof(double)) return create_double_tc();
            if (type == typeof(char)) return narrowString ? create_char_tc() : create_wchar_tc();
            if (type == typeof(string)) return narrowString ? create_string_tc(0) : create_wstring_tc(0);
            if (type == typeof(object) || type == typeof(Any)) return create_any_tc();
            if (type == typeof(TypeCode)) return create_typecode_tc();
            if (type.IsArray) return create_sequence_tc(0, TypeCodeFor(type.GetElementType(), narrowString));

            TypeCode tc;
            if (_typeCodes.TryGetValue(type, out tc))
                return tc;
            string id = Repository.GetRepositoryId(type);
            if (type.IsEnum)
                tc = create_enum_tc(id, type.Name, Enum.GetValues(type).Cast<object>().Select(v => Enum.GetName(type, v)).ToArray());
            else if (type.IsInterface || typeof(MarshalByRefObject).IsAssignableFrom(type))
                tc = create_interface_tc(id, type.Name);
            else if (type.IsDefined(typeof(IdlUnionAttribute), false))
                tc = new TypeCode(TCKind.tk_union, id, type.Name);
            else
                tc = new TypeCode(typeof(Exception).IsAssignableFrom(type) ? TCKind.tk_except : TCKind.tk_struct, id, type.Name);
            _typeCodes[type] = tc;
            if (tc.kind() == TCKind.tk_struct || tc.kind() == TCKind.tk_except)
            {
                FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                    .OrderBy(f => OrderOf(f)).ToArray();
                tc.MemberNames = fields.Select(f => f.Name).ToArray();
                tc.MemberTypes = fields.Select(f => MemberTypeCode(f)).ToArray();
            }
            return tc;
        }

        private static int OrderOf(FieldInfo f)
        {
            var nr = (ExplicitSerializationOrderNrAttribute)Attribute.GetCustomAttribute(f, typeof(ExplicitSerializationOrderNrAttribute));
            return nr != null ? nr.OrderNr : f.MetadataToken;
        }

        private TypeCode MemberTypeCode(FieldInfo f)
        {
            var wide = (WideCharAttribute)Attribute.GetCustomAttribute(f, typeof(WideCharAttribute));
            var array = (IdlArrayAttribute)Attribute.GetCustomAttribute(f, typeof(IdlArrayAttribute));
            TypeCode tc = TypeCodeFor(f.FieldType, wide != null && !wide.IsAllowed);
            if (array != null && f.FieldType.IsArray)
                tc = create_array_tc(array.FirstDimensionSize, tc.content_type());
            return tc;
        }
    }
}
