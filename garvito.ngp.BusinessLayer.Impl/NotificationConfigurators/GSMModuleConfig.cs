/*
 * Holds GSM notification settings: serial port parameters starting from SerialPortParams.Default,
 * a list of init strings and a To value, each kept as an XML element. FillOffers adds one
 * Offers.GSMModule named displayName to offers.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ConfiguratorInterface;
using garvito.ngp.Common.Config;


namespace NotificationConfigurators
{
    public class GSMModuleConfig : BoostConfig
    {
        [XmlElement()]
        public SerialPortParams Serial = SerialPortParams.Default;

        [XmlElement(ElementName = "InitStrings")]
        public BoostVector<string> InitStrings = new BoostVector<string>();

        [XmlElement(ElementName = "to")]
        public String To = "";

        public void FillOffers(IList<ServiceOffer> offers, IList<string> dependencies, string displayName)
        {
            Offers.GSMModule offer = new Offers.GSMModule();
            offer.friendly_name = displayName;
            offers.Add(offer);
        }
    }
}
