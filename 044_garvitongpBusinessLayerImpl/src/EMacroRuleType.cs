using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using garvito.ngp.ExecutionManager;
using garvito.ngp.GPIO;
using garvito.ngp.Component;
using Drarerex.Logging;
using Drarerex.BaseTypes;
using garvito.ngp.BusinessLayer.Configuration;
using garvito.ngp.Common.Execution;
using Drarerex.Execution;

namespace garvito.ngp.BusinessLayer.Impl
{
    public enum EMacroRuleType
    {    
        WAITING,
        ACTION,
        AFTER,
        TIMEOUT,
        CHECK,
        ABORT   
    }
}
