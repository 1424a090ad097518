/*
 * The code generator behind DescribedEvent. For a struct TypeCode it writes the C# text of a class
 * that wraps a value of the struct's CLR type for a PropertyGrid, one property per member under the
 * struct's name as category, and of a factory (IDescribedEventFactory) that makes such wrappers.
 * Members that are structs get a wrapper of their own which writes back into its parent;
 * Notification DateTime, TimeSpan and Guid show as the System types; key fields (aliases of long)
 * pass through the IIndexConverter when there is one. Generate registers the struct and the
 * structs it holds and adds the assemblies their CLR types need to the compiler's references.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using omg.org.CORBA;
using TypeCode = omg.org.CORBA.TypeCode;

namespace CommonNotification
{
	public class WrappedStruct
	{
		private static readonly OrbServices orb = OrbServices.GetSingleton();

		private readonly TypeCode _tc;
		private readonly Type _type;
		private readonly string _id;
		private Dictionary<string, TypeCode> _key2type = new Dictionary<string, TypeCode>();

		/// <summary>The assembly the class was compiled into; null until then.</summary>
		public Assembly Assembly { get; set; }

		public WrappedStruct(TypeCode tc)
		{
			_tc = tc;
			_type = orb.get_type_for_tc(tc);
			if (_type == null)
				throw new ArgumentException("No type is loaded for " + tc.id());
			_id = Regex.Replace(tc.id(), "[^A-Za-z0-9]", "_");
		}

		/// <summary>A key: an alias of long, as EventSet makes the "id" members.</summary>
		public static bool IsKeyTypeCode(TypeCode tc)
		{
			return tc.kind() == TCKind.tk_alias && tc.content_type().kind() == TCKind.tk_long;
		}

		public void Generate(Dictionary<string, TypeCode> key2type, Dictionary<string, WrappedStruct> generated, List<Assembly> refAsm)
		{
			_key2type = key2type;
			generated[_tc.id()] = this;
			AddReference(refAsm, _type);
			for (int i = 0; i < _tc.member_count(); i++)
			{
				TypeCode member = _tc.member_type(i);
				FieldInfo field = Field(i);
				if (field == null)
					continue;
				AddReference(refAsm, field.FieldType);
				WrappedStruct nested;
				if (!IsNested(member, field))
					continue;
				if (!generated.TryGetValue(member.id(), out nested))
					new WrappedStruct(member).Generate(key2type, generated, refAsm);
				else if (nested.Assembly != null && !refAsm.Contains(nested.Assembly))
					refAsm.Add(nested.Assembly);
			}
		}

		public void WriteClass(TextWriter sw, bool hibernate)
		{
			string type = CsName(_type);
			sw.WriteLine("[TypeConverter(typeof(ExpandableObjectConverter))]");
			if (hibernate)
				sw.WriteLine("[DB.Class]");
			sw.WriteLine("public class {0} : IDescribedEvent {{", ClassName);
			sw.WriteLine("\tprivate {0} _e; private readonly Action<{0}> _put; private readonly IIndexConverter _conv;", type);
			sw.WriteLine("\tpublic {0}({1} e, Action<{1}> put, IIndexConverter conv) {{ _e = e; _put = put; _conv = conv; }}", ClassName, type);
			sw.WriteLine("\t[Browsable(false)] public object Event { get { return _e; } }");
			sw.WriteLine("\tprivate void Put() { if (_put != null) _put(_e); }");
			sw.WriteLine("\tpublic override string ToString() {{ return \"{0}\"; }}", _tc.name());
			for (int i = 0; i < _tc.member_count(); i++)
			{
				FieldInfo field = Field(i);
				if (field == null)
					continue;
				TypeCode member = _tc.member_type(i);
				string f = "_e." + field.Name, name = field.Name, ftype = CsName(field.FieldType);
				sw.Write("\t[Category(\"{0}\")] ", _tc.name());
				if (IsNested(member, field))
				{
					sw.WriteLine("public {0} {1} {{ get {{ return new {0}({2}, v => {{ {2} = v; Put(); }}, _conv); }} }}",
						"Wrapped_" + Regex.Replace(member.id(), "[^A-Za-z0-9]", "_"), name, f);
					continue;
				}
				if (hibernate)
					sw.Write("[DB.Property] ");
				string get = f, set = f + " = value";
				if (field.FieldType == typeof(garvito.ru.Notification.DateTime))
				{
					ftype = "System.DateTime";
					get = "garvito.ngp.Common.Utils.ParsePosixTime(" + f + ".value)";
					set = f + " = new garvito.ru.Notification.DateTime(garvito.ngp.Common.Utils.ToPosixString(value))";
				}
				else if (field.FieldType == typeof(garvito.ru.Notification.TimeSpan))
				{
					ftype = "System.TimeSpan";
					get = string.Format("string.IsNullOrEmpty({0}.value) ? System.TimeSpan.Zero : System.TimeSpan.Parse({0}.value)", f);
					set = f + " = new garvito.ru.Notification.TimeSpan(value.ToString())";
				}
				else if (field.FieldType == typeof(garvito.ru.Notification.Guid))
				{
					ftype = "System.Guid";
					get = string.Format("{0}.value == null ? System.Guid.Empty : new System.Guid({0}.value)", f);
					set = f + " = new garvito.ru.Notification.Guid(value.ToByteArray())";
				}
				else if (IsKeyTypeCode(member) && field.FieldType == typeof(int))
				{
					TypeCode keyOf;
					if (_key2type.TryGetValue(member.id(), out keyOf))
						sw.Write("[Description(\"Key of {0}\")] ", keyOf.name());
					get = string.Format("_conv == null ? {0} : _conv.ToIndex(\"{1}\", {0})", f, member.id());
					set = string.Format("{0} = _conv == null ? value : _conv.ToKey(\"{1}\", value)", f, member.id());
				}
				else if (field.FieldType == typeof(string) && name.IndexOf("file", StringComparison.OrdinalIgnoreCase) >= 0)
					sw.Write("[Editor(typeof(FileNameEditor), typeof(UITypeEditor))] ");
				sw.WriteLine("public {0} {1} {{ get {{ return {2}; }} set {{ {3}; Put(); }} }}", ftype, name, get, set);
			}
			sw.WriteLine("}");
		}

		/// <summary>Writes the factory class and returns its name.</summary>
		public string WriteFactory(TextWriter sw)
		{
			string factory = "Factory_" + _id;
			// A wrapper compiled earlier into another assembly is reached through that assembly.
			string create = Assembly == null
				? string.Format("new {0}(({1})e, null, c)", ClassName, CsName(_type))
				: string.Format("(IDescribedEvent)Activator.CreateInstance(Assembly.LoadFrom(@\"{0}\").GetType(\"{1}\"), e, null, c)", Assembly.Location, ClassName);
			sw.WriteLine("public class {0} : IDescribedEventFactory {{", factory);
			sw.WriteLine("\tpublic IDescribedEvent CreateDescribedEvent(IIndexConverter c) {{ return DescribeEvent(new {0}(), c); }}", CsName(_type));
			sw.WriteLine("\tpublic IDescribedEvent DescribeEvent(object e, IIndexConverter c) {{ return {0}; }}", create);
			sw.WriteLine("}");
			return factory;
		}

		private string ClassName
		{
			get { return "Wrapped_" + _id; }
		}

		/// <summary>The CLR field of member i (IDL names that clash with C# keywords carry a leading '_').</summary>
		private FieldInfo Field(int i)
		{
			string name = _tc.member_name(i);
			return _type.GetField(name) ?? _type.GetField("_" + name);
		}

		private static bool IsNested(TypeCode member, FieldInfo field)
		{
			return member.kind() == TCKind.tk_struct && !field.FieldType.IsArray
				&& field.FieldType != typeof(garvito.ru.Notification.DateTime)
				&& field.FieldType != typeof(garvito.ru.Notification.TimeSpan)
				&& field.FieldType != typeof(garvito.ru.Notification.Guid);
		}

		private static void AddReference(List<Assembly> refAsm, Type type)
		{
			while (type.IsArray)
				type = type.GetElementType();
			if (!refAsm.Contains(type.Assembly) && type.Assembly != typeof(object).Assembly)
				refAsm.Add(type.Assembly);
		}

		private static string CsName(Type type)
		{
			return type.IsArray ? CsName(type.GetElementType()) + "[]" : "global::" + type.FullName.Replace('+', '.');
		}
	}
}
