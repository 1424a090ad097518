/*
 * Builds a MEF container over the executing assembly, resolves LorvivioTool together with its imports,
 * runs it, and always returns exit code 0.
 */
using System.ComponentModel.Composition.Hosting;
using System.Reflection;

namespace lorvivio
{
    internal class Program
    {
        public static int Main(string[] args)
        {
            using (var container = new CompositionContainer(new AssemblyCatalog(Assembly.GetExecutingAssembly()), new ExportProvider[0]))
            {
                var lorvivioTool = container.GetExportedValue<LorvivioTool>();
                lorvivioTool.Run(args);
            }

            return 0;
        }
    }
}
