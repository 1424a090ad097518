using omg._2eorg.CORBA;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ru.MMSS;
using Drarerex.Logging;
using omg.org.CosTrading;
using Drarerex.BaseTypes;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
}
