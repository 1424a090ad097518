/*
 * Holds e-mail notification settings, each field read from and written to an XML element of the
 * given name, with defaults of Mode 1, Ssl 1 and empty strings, while Port stays 0 unless the XML
 * supplies it. FillOffers appends one Offers.EMailModule to offers, labelled with displayName.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ConfiguratorInterface;
using garvito.ngp.Common.Config;

namespace NotificationConfigurators
{
    public class EMailModuleConfig : BoostConfig
    {
		[XmlElement(ElementName = "Port")]
		public ushort Port;

        [XmlElement(ElementName = "Mode")]
	    public int Mode	    = 1;

        [XmlElement(ElementName = "Host")]
	    public string Host	= String.Empty;

        [XmlElement(ElementName = "Login")]
	    public string Login	= String.Empty;

        [XmlElement(ElementName = "Password")]
	    public string Password	= String.Empty;

        [XmlElement(ElementName = "Ssl")]
	    public int Ssl		= 1;

        /// <summary>
        /// The element name must keep this exact spelling, or existing XML would no longer match
        /// the field.
        /// </summary>
        [XmlElement(ElementName = "Sertificate")]
	    public string Sertificate= String.Empty;

        [XmlElement(ElementName = "Sender")]
	    public string Sender= String.Empty;

        [XmlElement(ElementName = "Recipients")]
	    public string Recipients= String.Empty;
        
        public void FillOffers(IList<ServiceOffer> offers, IList<string> dependencies, string displayName)
        {
			Offers.EMailModule offer = new Offers.EMailModule();
            offer.friendly_name = displayName;
            offers.Add(offer);
        }
    }
}
