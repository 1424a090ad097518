/*
 * Converts CORBA TypeCodes into a tree of XML-serializable descriptions and rebuilds TypeCodes
 * from that tree. The constructor dispatches on each kind: basic kinds become PrimitiveType or
 * StringType, arrays and sequences become ArrayType, and enums, aliases, structs and exceptions
 * become ContainerType subclasses, which record their repository id in the shared constructed
 * list. A later occurrence of a recorded id becomes a RefferedType, which keeps recursive types
 * finite. TypeCodes walks the tree back, threading a ready dictionary so each container id is
 * built once, and a reference to a container still being built turns into a recursive TypeCode.
 */
#region Imports
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
#endregion

namespace garvito.ngp.Common.Serialization
{
    public class TypeCodeContainer
    {
        /// <summary>
        /// Each concrete description gets its own element name so XmlSerializer can tell which type
        /// to create when reading; a new AnyType subclass must be listed here to round-trip.
        /// </summary>
        [XmlElement(typeof(RefferedType), ElementName = "reference")]
        [XmlElement(typeof(PrimitiveType), ElementName = "primitive")]
        [XmlElement(typeof(StringType), ElementName = "string")]
        [XmlElement(typeof(EnumType), ElementName = "enum")]
        [XmlElement(typeof(AliasType), ElementName = "alias")]
        [XmlElement(typeof(ArrayType), ElementName = "array")]
        [XmlElement(typeof(StructType), ElementName = "struct")]
        [XmlElement(typeof(ObjRefType), ElementName = "objref")]
        public AnyType[] types;
        /// <summary>
        /// Parameterless path for XmlSerializer; it starts with an empty types array that
        /// deserialization replaces.
        /// </summary>
        public TypeCodeContainer() : this(new omg.org.CORBA.TypeCode[0]) { }
        /// <summary>
        /// The public entry point starts a fresh constructed list, so ids are tracked only within
        /// one top-level conversion.
        /// </summary>
        public TypeCodeContainer(omg.org.CORBA.TypeCode[] typeCodes) : this(typeCodes, new List<string>()) { }
        /// <summary>
        /// The constructed list is shared with and extended by every nested container, so an id
        /// recorded anywhere in the walk turns every later occurrence into a reference.
        /// </summary>
        internal TypeCodeContainer(omg.org.CORBA.TypeCode[] typeCodes, List<string> constructed)
        {
            types = new AnyType[typeCodes.Length];
            for (int i = 0; i < types.Length; i++)
            {
                switch (typeCodes[i].kind())
                {
                case omg.org.CORBA.TCKind.tk_string:
                case omg.org.CORBA.TCKind.tk_wstring:
                    types[i] = new StringType(typeCodes[i]);
                    break;
                case omg.org.CORBA.TCKind.tk_short:
                case omg.org.CORBA.TCKind.tk_long:
                case omg.org.CORBA.TCKind.tk_ushort:
                case omg.org.CORBA.TCKind.tk_ulong:
                case omg.org.CORBA.TCKind.tk_float:
                case omg.org.CORBA.TCKind.tk_double:
                case omg.org.CORBA.TCKind.tk_boolean:
                case omg.org.CORBA.TCKind.tk_char:
                case omg.org.CORBA.TCKind.tk_octet:
                // Any and TypeCode kinds are stored by kind alone, like the numeric kinds.
                case omg.org.CORBA.TCKind.tk_any:
                case omg.org.CORBA.TCKind.tk_TypeCode:
                case omg.org.CORBA.TCKind.tk_longlong:
                case omg.org.CORBA.TCKind.tk_ulonglong:
                case omg.org.CORBA.TCKind.tk_wchar:
                    types[i] = new PrimitiveType(typeCodes[i]);
                    break;
                // Arrays and sequences are never recorded in constructed, so they are always
                // expanded in full.
                case omg.org.CORBA.TCKind.tk_sequence:
                case omg.org.CORBA.TCKind.tk_array:
                    types[i] = new ArrayType(typeCodes[i], constructed);
                    break;
                default:
                    // Checked before building, so the second sight of a struct, enum or alias id,
                    // including one nested inside itself, is stored as a reference by id only.
                    if (constructed.Contains(typeCodes[i].id()))
                    {
                        types[i] = new RefferedType(typeCodes[i]);
                    }
                    else
                        switch (typeCodes[i].kind())
                        {
                        case omg.org.CORBA.TCKind.tk_enum:
                            types[i] = new EnumType(typeCodes[i], constructed);
                            break;
                        case omg.org.CORBA.TCKind.tk_alias:
                            types[i] = new AliasType(typeCodes[i], constructed);
                            break;
                        case omg.org.CORBA.TCKind.tk_struct:
                        case omg.org.CORBA.TCKind.tk_except:
                            types[i] = new StructType(typeCodes[i], constructed);
                            break;
                        case omg.org.CORBA.TCKind.tk_objref:
                            // Object references are not recorded in constructed, so each
                            // occurrence is written out in full.
                            types[i] = new ObjRefType(typeCodes[i]);
                            break;
                        // Kinds matched by no case, such as unions, raise ArgumentException.
                        default:
                            throw new ArgumentException();
                        }
                    break;
                }
            }
        }
        /// <summary>
        /// The shared ready dictionary lets sibling and nested entries reuse TypeCodes already
        /// built in this pass; a null types array yields an empty result.
        /// </summary>
        internal omg.org.CORBA.TypeCode[] GetTypeCodes(Dictionary<string, omg.org.CORBA.TypeCode> ready)
        {
            omg.org.CORBA.TypeCode[] ret = new omg.org.CORBA.TypeCode[types == null ? 0 : types.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = types[i].GetTypeCode(ready);
            }
            return ret;
        }
        [XmlIgnore]
        public omg.org.CORBA.TypeCode[] TypeCodes
        {
            // Each read starts a new ready dictionary, so the TypeCodes are rebuilt on every call.
            get
            {
                if (types == null) return new omg.org.CORBA.TypeCode[0];
                var ready = new Dictionary<string, omg.org.CORBA.TypeCode>();
                return GetTypeCodes(ready);
            }
        }
    }
    /// <summary>
    /// Stands for a type already described elsewhere in the same tree, stored by repository id
    /// only.
    /// </summary>
    public class RefferedType : AnyType
    {
        protected static omg.org.CORBA.OrbServices orb = omg.org.CORBA.OrbServices.GetSingleton();
        #region Properties
        [XmlAttribute]
        public string id;
        #endregion
        public RefferedType() { }
        public RefferedType(omg.org.CORBA.TypeCode typeCode)
        {
            id = typeCode.id();
        }

        internal override omg.org.CORBA.TypeCode GetTypeCode(Dictionary<string, omg.org.CORBA.TypeCode> ready)
        {
            // Returns the finished TypeCode when its container was completed earlier in the pass.
            // Otherwise the container is still being built higher up, so a recursive placeholder
            // for the id is returned. For example, in struct S with a member that is a sequence of
            // S, the inner S resolves this way because S enters ready only after its members are
            // built.
            return ready.ContainsKey(id) ? ready[id] : orb.create_recursive_tc(id);
        }
    }
    public class ObjRefType : RefferedType
    {
        #region Properties
        [XmlAttribute]
        public string name;
        #endregion

        public ObjRefType() { }
        public ObjRefType(omg.org.CORBA.TypeCode typeCode) : base(typeCode)
        {
            name = typeCode.name();
        }
        /// <summary>
        /// Builds a fresh interface TypeCode from id and name on each call, without consulting
        /// ready.
        /// </summary>
        internal override omg.org.CORBA.TypeCode GetTypeCode(Dictionary<string, omg.org.CORBA.TypeCode> ready)
        {
            return orb.create_interface_tc(id, name);
        }
    }
    public class PrimitiveType : AnyType
    {
        protected static omg.org.CORBA.OrbServices orb = omg.org.CORBA.OrbServices.GetSingleton();
        [XmlAttribute]
        public omg.org.CORBA.TCKind kind;

        public PrimitiveType() { }
        public PrimitiveType(omg.org.CORBA.TypeCode typeCode)
        {
            kind = typeCode.kind();
        }

        /// <summary>
        /// String kinds are handled by StringType's override, and sequences and arrays by
        /// ArrayType's; any other kind reaching the default throws NotImplementedException.
        /// </summary>
        internal override omg.org.CORBA.TypeCode GetTypeCode(Dictionary<string, omg.org.CORBA.TypeCode> ready)
        {
            switch (kind)
            {
            case omg.org.CORBA.TCKind.tk_any:
                return orb.create_any_tc();
            case omg.org.CORBA.TCKind.tk_boolean:
                return orb.create_boolean_tc();
            case omg.org.CORBA.TCKind.tk_char:
                return orb.create_char_tc();
            case omg.org.CORBA.TCKind.tk_double:
                return orb.create_double_tc();
            case omg.org.CORBA.TCKind.tk_float:
                return orb.create_float_tc();
            case omg.org.CORBA.TCKind.tk_long:
                return orb.create_long_tc();
            case omg.org.CORBA.TCKind.tk_longlong:
                return orb.create_longlong_tc();
            case omg.org.CORBA.TCKind.tk_octet:
                return orb.create_octet_tc();
            case omg.org.CORBA.TCKind.tk_short:
                return orb.create_short_tc();
            case omg.org.CORBA.TCKind.tk_TypeCode:
                return orb.create_typecode_tc();
            case omg.org.CORBA.TCKind.tk_ulong:
                return orb.create_ulong_tc();
            case omg.org.CORBA.TCKind.tk_ulonglong:
                return orb.create_ulonglong_tc();
            case omg.org.CORBA.TCKind.tk_ushort:
                return orb.create_ushort_tc();
            case omg.org.CORBA.TCKind.tk_wchar:
                return orb.create_wchar_tc();
            default:
                throw new NotImplementedException();
            }
        }
    }
    public sealed class StringType : PrimitiveType
    {
        #region Properties
        [XmlAttribute]
        public int bound;
        #endregion

        public StringType() { }
        public StringType(omg.org.CORBA.TypeCode type) : base(type)
        {
            if (kind != omg.org.CORBA.TCKind.tk_wstring && kind != omg.org.CORBA.TCKind.tk_string)
                throw new ArgumentException();
            // For strings the length is the bound, with 0 meaning unbounded in CORBA.
            bound = type.length();
        }
        internal override omg.org.CORBA.TypeCode GetTypeCode(Dictionary<string, omg.org.CORBA.TypeCode> ready)
        {
            if (kind == omg.org.CORBA.TCKind.tk_wstring)
                return orb.create_wstring_tc(bound);
            else if (kind == omg.org.CORBA.TCKind.tk_string)
                return orb.create_string_tc(bound);
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// Derives from ObjRefType to reuse its id and name, then adds its own kind and caches the
    /// built TypeCode by id.
    /// </summary>
    public abstract class ContainerType : ObjRefType
    {
        [XmlAttribute]
        public omg.org.CORBA.TCKind kind;
        protected abstract omg.org.CORBA.TypeCode CreateTypeCode(Dictionary<string, omg.org.CORBA.TypeCode> ready);

        public ContainerType() { }
        public ContainerType(omg.org.CORBA.TypeCode typeCode, List<string> constructed) : base(typeCode)
        {
            // The id is recorded in the base constructor, before a subclass builds its nested
            // content, so a self-reference inside that content is already seen as constructed.
            constructed.Add(id);
            kind = typeCode.kind();
        }

        internal override omg.org.CORBA.TypeCode GetTypeCode(Dictionary<string, omg.org.CORBA.TypeCode> ready)
        {
            omg.org.CORBA.TypeCode tc;
            // Cached per id within one rebuild, so a container referenced from several places
            // yields the same TypeCode instance.
            if (ready.TryGetValue(id, out tc))
                return tc;
            tc = CreateTypeCode(ready);
            // Added only after CreateTypeCode returns, which is why references met during
            // construction get a recursive TypeCode instead.
            ready.Add(id, tc);
            return tc;
        }
    }
    public sealed class EnumType : ContainerType
    {
        #region Properties
        [XmlElement]
        public string[] members;
        #endregion
        public EnumType() { }
        public EnumType(omg.org.CORBA.TypeCode typeCode, List<string> constructed) : base(typeCode, constructed)
        {
            if (kind != omg.org.CORBA.TCKind.tk_enum) throw new ArgumentException();
            // Member names are kept in declaration order, which fixes each enumerator's ordinal
            // when the enum is rebuilt.
            members = new string[typeCode.member_count()];
            for (int i = 0; i < members.Length; i++)
                members[i] = typeCode.member_name(i);
        }
        protected override omg.org.CORBA.TypeCode CreateTypeCode(Dictionary<string, omg.org.CORBA.TypeCode> ready)
        {
            if (kind != omg.org.CORBA.TCKind.tk_enum)
                throw new NotImplementedException();
            return orb.create_enum_tc(id, name, members);
        }
    }
    public sealed class AliasType : ContainerType
    {
        #region Properties
        [XmlElement(ElementName = "content")]
        public TypeCodeContainer content;
        #endregion
        public AliasType() { }
        public AliasType(omg.org.CORBA.TypeCode typeCode, List<string> constructed) : base(typeCode, constructed)
        {
            // The aliased type is stored as a one-entry container that shares the constructed
            // list.
            content = new TypeCodeContainer(new omg.org.CORBA.TypeCode[] { typeCode.content_type() }, constructed);
        }
        protected override omg.org.CORBA.TypeCode CreateTypeCode(Dictionary<string, omg.org.CORBA.TypeCode> ready)
        {
            if (kind != omg.org.CORBA.TCKind.tk_alias)
                throw new NotImplementedException();
            // Exactly one content type is expected; any other count throws.
            omg.org.CORBA.TypeCode[] refined = content.GetTypeCodes(ready);
            if (refined.Length != 1)
                throw new NotImplementedException();
            return orb.create_alias_tc(id, name, refined[0]);
        }
    }
    /// <summary>
    /// Derives from PrimitiveType to reuse the kind field. Length holds the array size or, for a
    /// sequence, its bound, with 0 meaning unbounded.
    /// </summary>
    public sealed class ArrayType : PrimitiveType
    {
        #region Properties
        [XmlAttribute]
        public int length;
        [XmlElement(ElementName = "content")]
        public TypeCodeContainer content;
        #endregion
        public ArrayType() { }
        public ArrayType(omg.org.CORBA.TypeCode typeCode, List<string> constructed) : base(typeCode)
        {
            if (kind != omg.org.CORBA.TCKind.tk_array && kind != omg.org.CORBA.TCKind.tk_sequence)
                throw new ArgumentException();
            length = typeCode.length();
            content = new TypeCodeContainer(new omg.org.CORBA.TypeCode[] { typeCode.content_type() }, constructed);
        }

        internal override omg.org.CORBA.TypeCode GetTypeCode(Dictionary<string, omg.org.CORBA.TypeCode> ready)
        {
            if (kind != omg.org.CORBA.TCKind.tk_array && kind != omg.org.CORBA.TCKind.tk_sequence)
                throw new NotImplementedException();
            // The element type is rebuilt through the shared ready dictionary, so recursive
            // element types resolve the same way as for structs.
            omg.org.CORBA.TypeCode[] refined = content.GetTypeCodes(ready);
            if (refined.Length != 1)
                throw new NotImplementedException();
            else if (kind == omg.org.CORBA.TCKind.tk_array)
                return orb.create_array_tc(length, refined[0]);
            else
                return orb.create_sequence_tc(length, refined[0]);
        }
    }
    public sealed class StructType : ContainerType
    {
        #region Properties
        /// <summary>
        /// Names and types are kept in two parallel lists of equal length, where index i describes
        /// member i.
        /// </summary>
        [XmlArray("member_names")]
        [XmlArrayItem("name")]
        public string[] member_names;
        [XmlElement("member_types")]
        public TypeCodeContainer member_types;
        #endregion
        public StructType() { }
        public StructType(omg.org.CORBA.TypeCode typeCode, List<string> constructed) : base(typeCode, constructed)
        {
            if (kind != omg.org.CORBA.TCKind.tk_struct && kind != omg.org.CORBA.TCKind.tk_except)
                throw new ArgumentException();
            member_names = new string[typeCode.member_count()];
            omg.org.CORBA.TypeCode[] _types = new omg.org.CORBA.TypeCode[member_names.Length];
            for (int i = 0; i < member_names.Length; i++)
            {
                member_names[i] = typeCode.member_name(i);
                _types[i] = typeCode.member_type(i);
            }
            member_types = new TypeCodeContainer(_types, constructed);
        }
        protected override omg.org.CORBA.TypeCode CreateTypeCode(Dictionary<string, omg.org.CORBA.TypeCode> ready)
        {
            if (kind != omg.org.CORBA.TCKind.tk_struct && kind != omg.org.CORBA.TCKind.tk_except)
                throw new NotImplementedException();
            omg.org.CORBA.TypeCode[] refined = member_types.GetTypeCodes(ready);
            // The two lists must stay the same length, and a struct with no members is rejected
            // while an exception may have none.
            if ((refined.Length == 0 && kind == omg.org.CORBA.TCKind.tk_struct) || refined.Length != member_names.Length)
                throw new NotImplementedException();
            omg.org.CORBA.StructMember[] members = new omg.org.CORBA.StructMember[refined.Length];
            for (int i = 0; i < refined.Length; i++)
                members[i] = new omg.org.CORBA.StructMember(member_names[i], refined[i]);
            // tk_except shares this class and differs only in the final factory call.
            if (kind == omg.org.CORBA.TCKind.tk_struct)
                return orb.create_struct_tc(id, name, members);
            else
                return orb.create_exception_tc(id, name, members);
        }
    }
}
