using garvito.ru.InfraServer._New;
using MMSTORAGE_CONFIGURATOR;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Bindings;
using omg.org.CosTrading;
using ConfiguratorInterface;
using garvito.ru.MMSS;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Logging;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Bindings.Channels
{
}
