using garvito.ngp.Common;
using garvito.ngp.BusinessLayer.Configuration;
using Drarerex.Logging;
using garvito.ru.InfraServer;
using Drarerex.BaseTypes;
using omg.org.CosTrading;
using garvito.ru.CORBA.CosNaming;
using omg.org.CosTrading.CosTradingRepos;
using TimeSpr = omg.org.CosTrading.TimeSpr;
using garvito.ru.PortableServer;
using garvito.ru.vmda;
using garvito.ru.MMSS;
using garvito.ngp.BusinessLayer.Archive;
using Drarerex.Execution;
using System.Xml.Serialization;
using garvito.ngp.Common.Adapters;
using garvito.ru.InfraServer._New;
using MMSTORAGE_CONFIGURATOR;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Bindings;
using garvito.ngp.BusinessLayer.Configuration.IpintImpl;
using omg_2eorg.CORBA;

namespace garvito.ngp.BusinessLayer.Impl
{
    public interface IAccessPointResolver
    {
        string GetLiveAccessPoint(string accessPoint);
    }
}
