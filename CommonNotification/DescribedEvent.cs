/*
 * Turns CORBA struct TypeCodes into IDescribedEventFactory instances by writing C# source for
 * wrapper classes and factories at run time, compiling it with CodeDom and loading the resulting
 * assembly. The public methods resolve a factory through FindFactory, which caches factories by
 * repository id and compiles one on a cache miss. RegisterTypes compiles several type codes in a
 * single batch instead. The static tables factories, key2type and generated are shared across all
 * calls, with the factories lock held around every registration and compilation. Each type code
 * goes through RegisterTypeCode before CreateFactory, so key2type is filled before it is handed to
 * generation.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;
using CORBA = omg.org.CORBA;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace CommonNotification
{
	public static class DescribedEvent
	{
		/// <summary>
		/// Factories keyed by TypeCode id. This dictionary is also the lock that serialises
		/// registration and compilation.
		/// </summary>
		private static Dictionary<string, IDescribedEventFactory> factories = new Dictionary<string, IDescribedEventFactory>();
		/// <summary>
		/// Maps the id of a key-typed "id" member's TypeCode to the struct that declared it. Only
		/// the first struct seen for a given key type is kept, and later ones are ignored.
		/// </summary>
		private static Dictionary<string, omg.org.CORBA.TypeCode> key2type = new Dictionary<string, omg.org.CORBA.TypeCode>();

		/// <summary>
		/// Passes a null index converter to the factory.
		/// </summary>
		public static IDescribedEvent CreateDescribedEvent(omg.org.CORBA.TypeCode tc)
		{
			return FindFactory(tc).CreateDescribedEvent(null);
		}
		public static IDescribedEvent DescribeEvent(omg.org.CORBA.TypeCode tc, object theEvent)
		{
			return FindFactory(tc).DescribeEvent(theEvent, null);
		}
		public static IDescribedEvent CreateDescribedEvent(omg.org.CORBA.TypeCode tc, IIndexConverter indexConverter)
		{
			return FindFactory(tc).CreateDescribedEvent(indexConverter);
		}
		public static IDescribedEvent DescribeEvent(omg.org.CORBA.TypeCode tc, object theEvent, IIndexConverter indexConverter)
		{
			return FindFactory(tc).DescribeEvent(theEvent, indexConverter);
		}
		private static void RegisterTypeCode(omg.org.CORBA.TypeCode tc)
		{
			// Type codes that are not structs are skipped silently here.
			if (tc.kind() == omg.org.CORBA.TCKind.tk_struct)
			{
				lock (key2type)
					for (int i = 0; i < tc.member_count(); i++)
					{
						// The name is lower-cased before comparing, so "ID", "Id" and "id" all
						// match.
						if (tc.member_name(i).ToLower() == "id")
						{
							omg.org.CORBA.TypeCode member = tc.member_type(i);
							if (WrappedStruct.IsKeyTypeCode(member) && !key2type.ContainsKey(member.id()))
								key2type.Add(member.id(), tc);
						}
					}
			}
		}
		/// <summary>
		/// Returns the newly compiled assembly, or null when tcs is empty or every id already has a
		/// factory.
		/// </summary>
		public static Assembly RegisterTypes(omg.org.CORBA.TypeCode[] tcs)
		{
			lock (factories)
			{
				// register type codes in key2type
				foreach (omg.org.CORBA.TypeCode tc in tcs)
					RegisterTypeCode(tc);
				// create new type list
				List<omg.org.CORBA.TypeCode> typeList = new List<omg.org.CORBA.TypeCode>();
				// Keeps only ids without a factory, so known types are not compiled again.
				foreach (omg.org.CORBA.TypeCode tc in tcs)
					if (!factories.ContainsKey(tc.id()))
						typeList.Add(tc);
				// generate factories
				tcs = typeList.ToArray();
				if (tcs.Length == 0) return null;
				Assembly res_asm;
				IDescribedEventFactory[] res = CreateFactory(tcs, out res_asm);
				// res is in the same order as tcs, so each index pairs a type code with its
				// factory.
				for (int i = 0; i < tcs.Length; i++)
					factories.Add(tcs[i].id(), res[i]);
				return res_asm;
			}
		}
		private static IDescribedEventFactory FindFactory(omg.org.CORBA.TypeCode tc)
		{
			// Non-struct codes are rejected with ArgumentException before any lock is taken.
			if (tc.kind() != omg.org.CORBA.TCKind.tk_struct) throw new ArgumentException();
			lock (factories)
			{
				RegisterTypeCode(tc);
				string key = tc.id();
				IDescribedEventFactory res;
				if (factories.TryGetValue(key, out res)) return res;
				Assembly nasm;
				// The compiled assembly is discarded here; only the factory instance is cached.
				res = CreateFactory(new omg.org.CORBA.TypeCode[] { tc }, out nasm)[0];
				factories.Add(key, res);
				return res;
			}
		}
		private static Assembly hibernateAsm = null;
		private static bool hibernateChecked = false;
		/// <summary>
		/// Scans the loaded assemblies once, on first use, under a lock on the type. An assembly
		/// loaded after that first scan is never picked up, and the property stays null if none
		/// matched.
		/// </summary>
		private static Assembly NHibernateAssembly
		{
			get
			{
				lock (typeof(DescribedEvent))
				{
					if (!hibernateChecked)
					{
						hibernateChecked = true;
						foreach (var asm in System.AppDomain.CurrentDomain.GetAssemblies())
							if (asm.FullName.Contains("NHibernate.Mapping.Attributes,"))
							{
								// hibernate found
								hibernateAsm = asm;
								break;
							}
					}
					return hibernateAsm;
				}
			}
		}
		/// <summary>
		/// Wrapper structs keyed by TypeCode id. A null Assembly means the class has not been
		/// compiled yet.
		/// </summary>
		private static Dictionary<string, WrappedStruct> generated = new Dictionary<string, WrappedStruct>();
		private static IDescribedEventFactory[] CreateFactory(omg.org.CORBA.TypeCode[] tcs, out Assembly res_asm)
		{
			// setup referenced assemblies
			List<Assembly> refAsm = new List<Assembly>();
			refAsm.Add(typeof(IDescribedEventFactory).Assembly);
			refAsm.Add(typeof(CategoryAttribute).Assembly);
			refAsm.Add(typeof(FileNameEditor).Assembly);
			refAsm.Add(typeof(UITypeEditor).Assembly);
			refAsm.Add(typeof(CORBA.OrbServices).Assembly);
			refAsm.Add(typeof(garvito.ngp.Common.Utils).Assembly);
			refAsm.Add(typeof(garvito.ru.Notification.DateTime).Assembly);
			Assembly hibernate = NHibernateAssembly;
			if (hibernate != null) refAsm.Add(hibernate);
			// generate text
			string[] names = new string[tcs.Length];
			string text;
			using (StringWriter sw = new StringWriter())
			{
				sw.WriteLine("using System;");
				sw.WriteLine("using System.IO;");
				sw.WriteLine("using System.Collections.Generic;");
				sw.WriteLine("using System.Reflection;");
				sw.WriteLine("using System.ComponentModel;");
				sw.WriteLine("using System.ComponentModel.Design;");
				sw.WriteLine("using System.Windows.Forms.Design;");
				sw.WriteLine("using System.Drawing.Design;");
				sw.WriteLine("using CommonNotification;");
				sw.WriteLine("using CORBA = omg.org.CORBA;");
				if (hibernate != null) sw.WriteLine("using DB = NHibernate.Mapping.Attributes;");
				// Generate receives the shared tables and the reference list, so it can add
				// entries to generated and refAsm.
				foreach (omg.org.CORBA.TypeCode tc in tcs)
					if (!generated.ContainsKey(tc.id()))
					{
						WrappedStruct wrStruct = new WrappedStruct(tc);
						wrStruct.Generate(key2type, generated, refAsm);
					}
				// Only wrappers without an assembly are emitted, which avoids redefining classes
				// compiled by earlier calls.
				foreach (WrappedStruct wstruct in generated.Values)
					if (wstruct.Assembly == null) // if not defined
						wstruct.WriteClass(sw, hibernate != null);
				// Each names[i] is the factory type name written for tcs[i], in the same order.
				for(int i=0; i<tcs.Length;i++)
				{
					WrappedStruct wrStruct = generated[tcs[i].id()];
					names[i] = wrStruct.WriteFactory(sw);
				}
				text = sw.ToString();
			}
			// compile
			string[] asm_names = new string[refAsm.Count];
			for (int i = 0; i < asm_names.Length; i++)
				asm_names[i] = refAsm[i].Location;
			System.CodeDom.Compiler.CodeDomProvider cdp = System.CodeDom.Compiler.CodeDomProvider.CreateProvider("CSharp");
			System.CodeDom.Compiler.CompilerParameters cp = new System.CodeDom.Compiler.CompilerParameters(asm_names);
			cp.GenerateExecutable = false;
			// The output goes to a file on disk and is then loaded with LoadFrom.
			cp.GenerateInMemory = false;
			System.CodeDom.Compiler.CompilerResults cr = cdp.CompileAssemblyFromSource(cp, text);
			// get
			{
				{
					// Appends "// #n" to each source line so compiler error line numbers can be
					// matched against the logged text.
					string[] sLines = text.Split(new string[] { System.Environment.NewLine }, StringSplitOptions.None);
					for (int i = 0; i < sLines.Length; i++)
						sLines[i] += "// #" + (i + 1);
					garvito.ngp.Common.Logging.Log.Info("Source text:{2}{0}{2}Assemplies:{2}- {1}", string.Join(Environment.NewLine, sLines), string.Join(Environment.NewLine + "- ", asm_names), Environment.NewLine);
				}
				garvito.ngp.Common.Logging.Log.Info("Error(s): {0}", cr.Errors.Count);
				foreach (System.CodeDom.Compiler.CompilerError err in cr.Errors)
					garvito.ngp.Common.Logging.Log.Error(err.ToString());
				// Compiler errors are logged but not thrown. A failed compile surfaces when
				// loading PathToAssembly throws, and that exception is wrapped here.
				try
				{
					res_asm = Assembly.LoadFrom(cr.PathToAssembly);
					// Stamps the pending wrappers with this assembly so later calls skip writing
					// them again.
					foreach (WrappedStruct wrstruct in generated.Values)
						if (wrstruct.Assembly == null)
							wrstruct.Assembly = res_asm;
				}
				catch (Exception ex)
				{
					// error
					res_asm = null;
					throw new InvalidOperationException("Generated event factory assembly could not be compiled or loaded (" + cr.Errors.Count + " compiler error(s))", ex);
				}
				{ // create result
					IDescribedEventFactory[] res = new IDescribedEventFactory[tcs.Length];
					for (int i = 0; i < names.Length; i++)
					{
						Type type = res_asm.GetType(names[i]);
						// Each generated factory type must expose a public parameterless
						// constructor.
						res[i] = (IDescribedEventFactory)type.GetConstructor(new Type[] { }).Invoke(new object[] { });
					}
					return res;
				}
			}
		}
	}
}
