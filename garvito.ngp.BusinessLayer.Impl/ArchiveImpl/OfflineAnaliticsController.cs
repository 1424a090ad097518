using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Bindings.Channels;
using garvito.ru.INFRA_SERVER_NEW;
using Drarerex.Logging;
using garvito.ru.MMSS;
using omg_2eorg.CORBA;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
}
