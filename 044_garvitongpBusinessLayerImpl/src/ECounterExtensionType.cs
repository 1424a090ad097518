using garvito.ngp.Common;
using garvito.ngp.GPIO;
using garvito.ngp.Component;
using Drarerex.Logging;
using Drarerex.BaseTypes;
using garvito.ngp.BusinessLayer.Configuration;
using Drarerex.Localization;
using omg.org.CosTrading;
using garvito.ru.MMEVENTHANDLER;
using garvito.ngp.BusinessLayer.Configuration.IpintImpl;
using garvito.ru.ef.log;
using Drarerex.Execution;
using System.Xml.Serialization;
using garvito.ngp.Common.Adapters;

namespace garvito.ngp.BusinessLayer.Impl
{
    public enum ECounterExtensionType
    {
        CE_NONE = 0,
        CE_MACRO,
        CE_GROUP
    }
}
