/*
 * Stands in for the vendor's application host process (not in the repo). It finds the factory that
 * carries [NgpApplication(ApplicationName = <name>)], reads the application's configuration (XML),
 * checks the licence of a licensed application (IsLicensed) with the node's licence service and
 * creates the service through the factory only where it is granted, and serves the objects the factory names under
 * hosts/<node>/<name>.0/ in the server's naming service, until its input ends.
 *   NvrLogicHost.exe <naming service endpoint> <configuration.xml> [<node>] [<application>]
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using garvito.ngp.Application;
using omg.org.CosNaming;

namespace NvrLogicHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: NvrLogicHost <naming service endpoint> <configuration.xml> [<node>] [<application>]");
                return 2;
            }
            string node = args.Length > 2 ? args[2] : garvito.ngp.Common.Utils.NgpNodeName;
            string application = args.Length > 3 ? args[3] : "NvrLogic";

            Type factoryType = typeof(BaseCorbaService).Assembly.GetTypes().Concat(typeof(garvito.ngp.Common.Utils).Assembly.GetTypes())
                .FirstOrDefault(t => t.GetCustomAttributes(typeof(NgpApplicationAttribute), false)
                    .Cast<NgpApplicationAttribute>().Any(a => a.ApplicationName == application));
            if (factoryType == null)
            {
                Console.Error.WriteLine("no factory of application " + application);
                return 1;
            }
            Type configType = factoryType.BaseType.GetGenericArguments()[1];
            object configuration;
            using (var reader = File.OpenText(args[1]))
                configuration = new XmlSerializer(configType, typeof(garvito.ngp.BusinessLayer.Impl.Action).Assembly.GetTypes()
                    .Where(t => t.IsSubclassOf(typeof(garvito.ngp.BusinessLayer.Impl.Action)) && !t.IsAbstract).ToArray()).Deserialize(reader);

            var root = garvito.ngp.Common.CorbaUtils.InitializeNamingServiceContainer(args[0]);
            // a licensed application starts only where the node's licence service grants it
            var attribute = (NgpApplicationAttribute)factoryType.GetCustomAttributes(typeof(NgpApplicationAttribute), false)[0];
            if (attribute.IsLicensed)
            {
                try
                {
                    ((garvito.ru.InfraServer.LicenseService)root.FindExternalObject("hosts/" + node + "/LicenseService/Server")).Probe(application, 1);
                }
                catch (garvito.ru.InfraServer.LicenseService_package.LicenseFailed e)
                {
                    Console.Error.WriteLine("{0} is not licensed on {1}: {2}", application, node, e.comment);
                    return 3;
                }
            }
            var naming = (NamingContextExt)Ch.Elca.Iiop.CorbaInit.GetInit().GetNameService(args[0]);
            string objectId = "hosts/" + node + "/" + application + ".0";
            var container = new ApplicationContainer(root, naming, objectId);

            object factory = Activator.CreateInstance(factoryType);
            var service = (BaseCorbaService)factoryType.GetMethod("CreateInstance", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(factory, new object[] { container, objectId, configuration });
            Console.WriteLine("{0} serves {1}", application, objectId);
            Console.Out.Flush();

            while (Console.In.ReadLine() != null) { }
            service.Dispose();
            container.Dispose();
            return 0;
        }
    }

    // The application's container: finds other objects through the server's container and serves the
    // application's own objects under its id (the factory uses it as its root container too).
    class ApplicationContainer : IContainerNamed, garvito.ngp.Common.IContainer
    {
        private readonly garvito.ngp.Common.IContainer _root;
        private readonly NamingContextExt _naming;
        private readonly string _objectId;

        public ApplicationContainer(garvito.ngp.Common.IContainer root, NamingContextExt naming, string objectId)
        {
            _root = root;
            _naming = naming;
            _objectId = objectId;
        }

        public MarshalByRefObject FindExternalObject(string name) { return _root.FindExternalObject(name); }
        public void Add(BaseCorbaService service) { _root.Add(service); }
        public void Remove(BaseCorbaService service) { _root.Remove(service); }
        public void Add(string name, BaseCorbaService service) { _naming.rebind(_naming.to_name(_objectId + "/" + name), service); }
        public garvito.ngp.Common.IContainer CreateContainer() { return _root.CreateContainer(); }
        public void Dispose() { }
    }
}
