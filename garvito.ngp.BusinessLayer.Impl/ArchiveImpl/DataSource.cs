using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.ExecutionManager;
using Drarerex.Execution;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.Serialization;
using garvito.ru.CosTrading_configurator;
using garvito.ru.MMSS;
using garvito.ru.MMVIDEO;
using garvito.ngp.Common;
using Drarerex.Logging;
using garvito.ru.MMSS_CONF_GUI;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
}
