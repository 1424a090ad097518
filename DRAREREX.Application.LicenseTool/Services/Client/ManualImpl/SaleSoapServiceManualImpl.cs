using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace DRAREREX.Application.LicenseTool.Services.Client.ManualImpl
{
    /// <summary>
    /// The sale service's SOAP 1.1 client written by hand (for Mono, where the generated one is not used): each call
    /// posts the operation's element with its parameters to the service's address (SaleServiceSettings) and reads the
    /// "return" element of the answer; a SOAP fault or an HTTP error throws.
    /// </summary>
    internal class SaleSoapServiceManualImpl
    {
        private const string SOAP_NAMESPACE = "http://schemas.xmlsoap.org/soap/envelope/";
        private const int TIMEOUT_MS = 30 * 1000;

        public string tesService(string testString)
        {
            return call<string>("tesService", new XElement("testString", testString));
        }

        public GenerateKeyResult generateKey(string configurationSerialNumber, string requestKey)
        {
            return call<GenerateKeyResult>("generateKey",
                new XElement("configurationSerialNumber", configurationSerialNumber),
                new XElement("requestKey", requestKey));
        }

        public GenerateKeyResult generateKeyAdvanced(string requestKey, GenerateParams @params)
        {
            return call<GenerateKeyResult>("generateKeyAdvanced",
                new XElement("requestKey", requestKey),
                serialize(@params, "params"));
        }

        public SystemInformation findSystemInformationBySerialNumber(string serialNumber)
        {
            return call<SystemInformation>("findSystemInformationBySerialNumber", new XElement("serialNumber", serialNumber));
        }

        private static T call<T>(string operation, params XElement[] parameters)
        {
            XNamespace soap = SOAP_NAMESPACE;
            XNamespace service = SaleServiceSettings.SERVICE_NAMESPACE;
            var envelope = new XElement(soap + "Envelope",
                new XElement(soap + "Body", new XElement(service + operation, parameters)));

            var request = (HttpWebRequest)WebRequest.Create(SaleServiceSettings.Url);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers.Add("SOAPAction", "\"\"");
            request.Timeout = TIMEOUT_MS;
            var body = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            using (var stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);

            XDocument answer;
            try
            {
                using (var response = request.GetResponse())
                using (var stream = response.GetResponseStream())
                    answer = XDocument.Load(stream);
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // A fault comes with HTTP 500 and tells why.
                using (var stream = ex.Response.GetResponseStream())
                {
                    var fault = tryLoad(stream)?.Descendants("faultstring").Select(o => o.Value).FirstOrDefault();
                    if (fault == null)
                        throw;
                    throw new WebException("The sale service answered with a fault: " + fault, ex);
                }
            }

            var result = answer.Descendants(service + (operation + "Response")).Elements("return").FirstOrDefault();
            if (result == null)
                throw new WebException("The sale service's answer to " + operation + " holds no result.");
            return typeof(T) == typeof(string) ? (T)(object)result.Value : deserialize<T>(result);
        }

        private static XElement serialize<T>(T value, string elementName)
        {
            var document = new XDocument();
            using (var writer = document.CreateWriter())
                new DataContractSerializer(typeof(T), elementName, string.Empty).WriteObject(writer, value);
            return document.Root;
        }

        private static T deserialize<T>(XElement element)
        {
            using (var reader = element.CreateReader())
                return (T)new DataContractSerializer(typeof(T), "return", string.Empty).ReadObject(reader);
        }

        private static XDocument tryLoad(Stream stream)
        {
            try
            {
                return XDocument.Load(stream);
            }
            catch (XmlException)
            {
                return null;
            }
        }
    }
}
