using Drarerex.Execution;
using Drarerex.Logging;
using omg.org.CosTrading;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.BusinessLayer.Configuration;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Bindings;
using garvito.ngp.Common;
using garvito.ru.INFRA_SERVER_NEW;
using garvito.ru.INFRA_SERVER_PROTOCOL;
using omg_2eorg.CORBA;
using garvito.ru.basic_2dtypes;
using garvito.ru.cfg_2dparams;
using garvito.ru.CommonNotification;
using garvito.ru.InfraServer;
using garvito.ru.MMARCHIVE_CONFIGURATOR;
using garvito.ru.MMARCHIVE_INTERNALS;
using garvito.ru.MMEndpoint_Configurator;
using garvito.ru.MMMONITOR_CONFIGURATOR;
using garvito.ru.MMPLUGIN_CONFIGURATOR;
using garvito.ru.MMPLUGIN_INTERNALS;
using garvito.ru.MMSS;
using garvito.ru.MMSS_CONF_GUI;
using garvito.ru.MMSTORAGE_unit_servant;
using garvito.ru.notification;
using garvito.ru.StateControl;
using garvito.ru.Telemetry;
using garvito.ru.vmda;

using MMSTORAGE_CONFIGURATOR;
using garvito.ru.InfraServer._New;
using ConfiguratorInterface;
using Drarerex.BaseTypes;
using garvito.ngp.Common.Adapters;
using garvito.ngp.Common.Execution;
using garvito.ru.Notification;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    internal enum EReplicationProgressState
    {
        Unknown,
        InProgress,
        Finished,
        TimeoutError,
        InternalError,
        NoData
    }
}
