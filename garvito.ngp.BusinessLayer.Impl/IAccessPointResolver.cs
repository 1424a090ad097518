/*
 * Declares a public one-method contract that maps one access point string to another, leaving how
 * the mapping is done to implementers.
 */
using garvito.ngp.Common;
using Drarerex.Logging;
using garvito.ru.InfraServer;
using Drarerex.BaseTypes;
using omg.org.CosTrading;
using garvito.ru.vmda;
using garvito.ru.MMSS;
using garvito.ngp.BusinessLayer.Archive;
using Drarerex.Execution;
using System.Xml.Serialization;
using garvito.ru.InfraServer._New;
using MMSTORAGE_CONFIGURATOR;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Bindings;

namespace garvito.ngp.BusinessLayer.Impl
{
    public interface IAccessPointResolver
    {
        /// <summary>
        /// The contract sets no rule for null or empty input, or for returning the input unchanged;
        /// each implementation decides.
        /// </summary>
        string GetLiveAccessPoint(string accessPoint);
    }
}
