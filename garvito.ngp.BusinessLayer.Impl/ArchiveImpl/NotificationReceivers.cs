using Drarerex.Logging;
using CommonNotification;
using Notification;
using garvito.ru.InfraServer;
using garvito.ru.MMARCHIVE_CONFIGURATOR;
using garvito.ru.MMSS;
using garvito.ru.MMSTORAGE_unit_servant;
using Drarerex.Common;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.common;
using garvito.ngp.Common;
using garvito.ru.MMPLUGIN_INTERNALS;
using garvito.ru.MMSTORAGE_configurator;
using garvito.ru.Telemetry;
using ConfiguratorInterface;
using garvito.ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration;
using garvito.ru.MMSS_CONF_GUI;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
}
