using System;
using garvito.ngp.Application;

namespace garvito.ngp.BusinessLayer.Impl.ServerSide
{
    [NgpApplicationAttribute(ApplicationName = "NvrLogic", IsLicensed = true)]
    public class Factory : ServiceFactoryBase<NvrLogicService, NvrLogicConfiguration>
    {
        protected override NvrLogicService CreateInstance(IContainerNamed container, string objectId, NvrLogicConfiguration configuration)
        {
            var root = (Common.IContainer)container;
            GuiClient.AdminClientHelper adminClient = new GuiClient.AdminClientHelper(root, new GuiClient.SingleCommitTransaction(root), null,
                new Common.Robust<garvito.ru.InfraServer.HostAgent>(() => root.FindExternalObject("HostAgent/HostAgent") as garvito.ru.InfraServer.HostAgent));

            NvrLogicService service = new NvrLogicService(adminClient, objectId, configuration);
            container.Add("NvrLogicService", service);

            return service;
        }
    }
}
