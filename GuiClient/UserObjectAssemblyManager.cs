using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using ConfiguratorInterface;

namespace GuiClient
{
    /// <summary>
    /// Class to load ConfiguratorUI stuff dynamically.
    /// </summary>
    class UserObjectAssemblyManager
    {
        /// <summary>
        /// Resolves assemblies from the search path.
        /// </summary>
        private CustomPathAssemblyLoader _customPathLoader;

        /// <summary>
        /// ObjectType name to assembly pathName map of configurators.
        /// </summary>
        private Dictionary<string, MappingInfo> _mapConfigurators = new Dictionary<string, MappingInfo>();

        /// <summary>
        /// ObjectType name to assembly pathName map of interface classes.
        /// </summary>
        private Dictionary<string, MappingInfo> _mapUiObjects = new Dictionary<string, MappingInfo>();

        /// <summary>
        /// Loaded map configuratorS.
        /// </summary>
        private Dictionary<string, Type> _loadedConfigurators = new Dictionary<string, Type>();

        /// <summary>
        /// Loaded map interface classes.
        /// </summary>
        private Dictionary<string, Type> _loadedUiObjects = new Dictionary<string, Type>();

        /// <summary>
        /// .ctor
        /// </summary>
        public UserObjectAssemblyManager(IEnumerable<string> addPath)
        {
            string[] mainArgs = Environment.GetCommandLineArgs();
            var path = new List<string>();
            if (addPath != null)
            {
                path.AddRange(addPath);
            }
            path.Add(Path.GetDirectoryName(mainArgs[0]));

            //
            // Initialize custom assemblies loader helper
            //
            _customPathLoader = new CustomPathAssemblyLoader(path);

            // collect dlls over all paths
            var dllFiles = new List<string>();
            foreach (var p in path)
            {
                try
                {
                    dllFiles.AddRange(Directory.GetFiles(p, "*.dll"));
                }
                catch
                {
                    // ignore
                }
            }

            //
            // Try to build a map of all class ConfiguratorFactory/UiObjectFactory attributed with ObjectType attribute
            // to a path of dll wich contains attributed class
            //
            foreach (var fileName in dllFiles)
            {
                try
                {
                    Assembly asm;
                    try
                    {
                        asm = Assembly.ReflectionOnlyLoadFrom(fileName);
                    }
                    catch
                    {
                        continue;
                    }
                    foreach (var t in asm.GetTypes())
                    {
                        foreach (var attr in CustomAttributeData.GetCustomAttributes(t))
                        {
                            // check if we want to save it
                            Dictionary<string, MappingInfo> mapToSave = null;

                            if (typeof(ConfiguratorFactoryAttribute).FullName == attr.Constructor.DeclaringType.FullName)
                            {
                                mapToSave = _mapConfigurators;
                            }
                            else if (typeof(UiObjectFactoryAttribute).FullName == attr.Constructor.DeclaringType.FullName)
                            {
                                mapToSave = _mapUiObjects;
                            }

                            if (mapToSave != null)
                            {
                                // get object type name
                                string objectTypeName = null;
                                foreach (CustomAttributeNamedArgument arg in attr.NamedArguments)
                                {
                                    if (arg.MemberInfo.Name == "ObjectTypeName")
                                    {
                                        objectTypeName = arg.TypedValue.Value as string;
                                        break;
                                    }
                                }
                                if (!string.IsNullOrEmpty(objectTypeName) && !mapToSave.ContainsKey(objectTypeName))
                                {
                                    // add it to the map
                                    mapToSave.Add(objectTypeName, new MappingInfo(fileName, t.FullName));
                                }
                            }
                        }
                    }
                }
                catch (ReflectionTypeLoadException tle)
                {
                    System.Exception[] exlist = tle.LoaderExceptions;
                }
                catch
                {
                    // ignore any assembly loading issue, as we don't need it.
                }
            }
        }

        /// <summary>
        /// Looks up Configurators.
        /// </summary>
        public Type LookupConfigurator(string typeName)
        {
            return lookup(_mapConfigurators, typeName, _loadedConfigurators);
        }

        /// <summary>
        /// Looks up UI objects.
        /// </summary>
        public Type LookupUiObject(string typeName)
        {
            return lookup(_mapUiObjects, typeName, _loadedUiObjects);
        }

        /// <summary>
        /// Looks up class in the map, loading its assembly on first request.
        /// </summary>
        private static Type lookup(Dictionary<string, MappingInfo> map, string typeName, Dictionary<string, Type> loaded)
        {
            Type t = null;
            MappingInfo info;
            if (map.TryGetValue(typeName, out info))
            {
                // not loaded yet
                if (!loaded.TryGetValue(typeName, out t))
                {
                    try
                    {
                        // load assembly
                        t = Assembly.LoadFrom(info.assemblyPath).GetType(info.typeName);
                    }
                    catch
                    {
                        // it's ok to fail in this
                    }
                    loaded.Add(typeName, t);
                }
            }
            return t;
        }

        private struct MappingInfo
        {
            public string assemblyPath;
            public string typeName;

            public MappingInfo(string a, string t)
            {
                assemblyPath = a;
                typeName = t;
            }
        }
    }
}
