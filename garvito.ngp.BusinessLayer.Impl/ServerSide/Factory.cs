using System;
using garvito.ngp.Application;

namespace garvito.ngp.BusinessLayer.Impl.ServerSide
{
    [NgpApplicationAttribute(ApplicationName = "NvrLogic", IsLicensed = true)]
    public class Factory : ServiceFactoryBase<NvrLogicService, NvrLogicConfiguration>
    {
        protected override NvrLogicService CreateInstance(IContainerNamed container, string objectId, NvrLogicConfiguration configuration)
        {
            // the node's host of the business layer, reached as its clients reach it (Root -> Domain -> Host)
            var root = (Root)Root.CreateRoot(Common.Utils.NgpSponsorEndpoints, "Info", null);
            NvrLogicService service = new NvrLogicService((Host)root.Domain.SponsorNode, objectId, configuration);
            container.Add("NvrLogicService", service);

            return service;
        }
    }
}
