using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace DRAREREX.Framework.Utility
{
    /// <summary>
    /// Binds a serialized type to the type of that name in the assemblies now loaded, whatever the assembly's
    /// version, so that data saved by an older version of the programs still reads.
    /// </summary>
    public class OldVersionDeserializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            var shortName = new AssemblyName(assemblyName).Name;
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(o => o.GetName().Name == shortName);
            return assembly != null ? assembly.GetType(typeName) : Type.GetType(typeName + ", " + assemblyName);
        }
    }
}
