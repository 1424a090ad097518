/*
 * Extends assembly resolution with a list of directories. The constructor subscribes to the
 * current AppDomain's AssemblyResolve and ReflectionOnlyAssemblyResolve events, and both handlers
 * pass the requested name to tryLoad with the matching load context. tryLoad first loads by full
 * name, then tries each search directory in order for the simple name plus ".dll". A per-thread
 * stack, pushed before loading and popped in finally, stops it re-entering for the same name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace GuiClient
{
    class CustomPathAssemblyLoader
    {
        // loading contexts
        private enum LoadContext
        {
            ReflectionOnly,
            Common
        }

        // loading source
        private enum LoadSource
        {
            From,
            Just
        }

        //
        // Custom loader fields
        //

        // search path
        private readonly List<string> _path;

        // per-thread stack to avoid cyclic recursion
        private readonly ThreadLocal<Stack<string>> _loaderStack =
            new ThreadLocal<Stack<string>>(() => new Stack<string>());

        /// <summary>
        /// .ctor
        /// </summary>
        public CustomPathAssemblyLoader(List<string> path)
        {
            // The caller's list is kept by reference, so directories added to it later are also
            // searched.
            _path = path;
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += 
                new ResolveEventHandler(CurrentDomain_ReflectionOnlyAssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        /// <summary>
        ///assembly load helper
        /// </summary>
        private static Assembly loadAssembly(string a, LoadSource s, LoadContext c)
        {
            return c == LoadContext.ReflectionOnly
                ? (s == LoadSource.From ? Assembly.ReflectionOnlyLoadFrom(a) : Assembly.ReflectionOnlyLoad(a))
                : (s == LoadSource.From ? Assembly.LoadFrom(a) : Assembly.Load(a));
        }

        /// <summary>
        /// Loads assembly by name, falling back to the search path.
        /// </summary>
        private Assembly tryLoad(string an, LoadContext c)
        {
            // Satellite .resources assemblies are not searched, and returning null leaves the
            // request unresolved.
            if (new AssemblyName(an).Name.EndsWith(".resources"))
            {
                return null;
            }

            // A nested resolve of the same name while that name is being loaded returns null
            // instead of recursing. Only the top of the stack is compared.
            if (_loaderStack.Value.Count != 0 && an.Equals(_loaderStack.Value.Peek()))
            {
                return null;
            }
            _loaderStack.Value.Push(an);

            try
            {
                return loadAssembly(an, LoadSource.Just, c);
            }
            catch (Exception ex)
            {
                AssemblyName name = new AssemblyName(an);

                foreach (string p in _path)
                {
                    try
                    {
                        return loadAssembly(Path.Combine(p, name.Name) + ".dll", LoadSource.From, c);
                    }
                    catch
                    {
                        // ignore loading error
                    }
                }

                // No directory worked, so the failure from the by-name load is rethrown.
                throw ex;
            }
            finally
            {
                _loaderStack.Value.Pop();
            }
        }

        /// <summary>
        /// Common assemblies resolving
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            return tryLoad(args.Name, LoadContext.Common);
        }

        /// <summary>
        /// Reflection only assemblies resolving
        /// </summary>
        private Assembly CurrentDomain_ReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
        {
            return tryLoad(args.Name, LoadContext.ReflectionOnly);
        }
    }
}
