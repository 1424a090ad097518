/*
 * Mail notifier settings stored as XML elements, defaulting to an empty host and empty addresses,
 * port 25, and both SSL and certificate checking off.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using garvito.ngp.Common.Config;
using ConfiguratorInterface;

namespace NotificationConfigurators
{
    public class MailNotifierConfig : BoostConfig
    {
        [XmlElement(ElementName = "host")]
        public string sHost = "";

        [XmlElement(ElementName = "port")]
        public int nPort = 25;

        [XmlElement(ElementName = "user")]
        public string sUser = "";

        [XmlElement(ElementName = "password")]
        public string sPassword = "";

        [XmlElement(ElementName = "from")]
        public string sFrom = "";

        [XmlElement(ElementName = "to")]
        public string sTo = "";

        [XmlElement(ElementName = "ssl")]
        public bool bUseSSL = false;

        [XmlElement(ElementName = "checkServerCertificate")]
        public bool bCheckServerCertificate = false;

        /// <summary>
        /// Adds one event consumer offer for the notification message interface with both flags
        /// false; dependencies are left unchanged.
        /// </summary>
        public void FillOffers(IList<OfferBase> offers, IList<string> dependencies)
        {
            offers.Add(new Offers.EventConsumer(false, false, new string[] { "IDL:garvito.ru/NotificationService/NotificationMessage:1.0" }));
        }
    }
}
