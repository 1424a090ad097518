/*
 * Stand-in for the online sale service (a SOAP service of the product's seller) that the licence tool (030)
 * asks for licence keys, which cannot be had. It answers as a service that refuses: it is up (tesService echoes
 * its argument), but it knows no serial number and no order, so every key and every system's information is
 * refused with the service's error key, which the licence tool shows. It makes no key.
 *
 *   mono SaleServiceStub.exe [--port N]     (default 20180; 0 takes a free port)
 *
 * It listens on http://localhost:PORT/SaleService and prints "SaleServiceStub: listening on <url>" when ready.
 * The wire form is the licence tool's (ManualImpl): a SOAP 1.1 envelope whose body holds the operation's element
 * (namespace urn:SaleService) with its parameters; the answer holds <operation>Response with a "return" element.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace SaleServiceStub
{
    public static class Program
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Service = "urn:SaleService";

        /// <summary>The refusals: no order (configuration) and no serial number is known here.</summary>
        private const string SERIAL_NUMBER_NOT_FOUND = "serial.number.not.found";
        private const string CONFIGURATION_NOT_FOUND = "configuriation.not.found.by.serial.number";

        public static int Main(string[] args)
        {
            var port = 20180;
            for (var i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
            if (port == 0)
                port = freePort();

            var url = "http://localhost:" + port + "/SaleService";
            var listener = new HttpListener();
            listener.Prefixes.Add(url + "/");
            listener.Start();
            Console.WriteLine("SaleServiceStub: listening on " + url);
            while (true)
            {
                var context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => serve(context));
            }
        }

        private static int freePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static void serve(HttpListenerContext context)
        {
            XElement answer;
            var status = 200;
            try
            {
                XDocument request;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    request = XDocument.Parse(reader.ReadToEnd());
                var operation = request.Root.Element(Soap + "Body").Elements().First();
                Console.WriteLine("SaleServiceStub: " + operation.Name.LocalName);
                answer = new XElement(Service + (operation.Name.LocalName + "Response"), new XElement("return", result(operation)));
            }
            catch (Exception ex)
            {
                status = 500;
                answer = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", ex.Message));
            }

            var body = Encoding.UTF8.GetBytes(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap.NamespaceName),
                new XElement(Soap + "Body", answer)).ToString(SaveOptions.DisableFormatting));
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>The content of the operation's "return" element.</summary>
        private static object[] result(XElement operation)
        {
            switch (operation.Name.LocalName)
            {
                case "tesService":
                    return new object[] { (string)operation.Element("testString") ?? string.Empty };
                case "generateKey":
                    return keyRefused(SERIAL_NUMBER_NOT_FOUND);
                case "generateKeyAdvanced":
                    return keyRefused(CONFIGURATION_NOT_FOUND);
                case "findSystemInformationBySerialNumber":
                    return new object[]
                    {
                        new XElement("commonModules"), new XElement("computers"), new XElement("errorKey", SERIAL_NUMBER_NOT_FOUND),
                        new XElement("systemType", new XElement("id", string.Empty)),
                    };
                default:
                    throw new InvalidOperationException("The operation " + operation.Name.LocalName + " is not served.");
            }
        }

        /// <summary>A key generation's result that holds the error key and no key.</summary>
        private static object[] keyRefused(string errorKey)
        {
            return new object[] { new XElement("errorKey", errorKey), new XElement("errorParams"), new XElement("key") };
        }
    }
}
