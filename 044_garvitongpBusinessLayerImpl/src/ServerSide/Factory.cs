using System;
using garvito.ngp.Application;

namespace garvito.ngp.BusinessLayer.Impl.ServerSide
{
    [NgpApplicationAttribute(ApplicationName = "NvrLogic", IsLicensed = true)]
    public class Factory : ServiceFactoryBase<NvrLogicService, NvrLogicConfiguration>
    {
        protected override NvrLogicService CreateInstance(IContainerNamed container, string objectId, NvrLogicConfiguration configuration)
        {
            GuiClient.AdminClientHelper adminClient = new GuiClient.AdminClientHelper(container, System.Environment.MachineName, Common.Utils.TaoMainPort, new GuiClient.ClientEnvironment("NvrLogic"));

            NvrLogicService service = new NvrLogicService(adminClient, objectId, configuration);
            container.Add("NvrLogicService", service);

            return service;
        }
    }
}
