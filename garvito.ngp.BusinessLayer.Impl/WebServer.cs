/*
 * Wraps a configured web server unit as a service component, building the unit lazily from its
 * access point, and does nothing when its configuration is removed.
 */
using System;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;

namespace garvito.ngp.BusinessLayer.Impl
{
	internal class WebServer:ServiceComponent<WebServerUnit>, IWebServer
	{
		public WebServer(Host host,string accessPoint):base(host, accessPoint,new garvito.ngp.Common.Lazy<WebServerUnit>(()=>
		                                                                   	{ return new WebServerUnit(accessPoint,host.TradingHelper,host.AdminHelper,false);}))
		{}

		protected override void OnConfigurationRemoved()
		{}

	}
}
