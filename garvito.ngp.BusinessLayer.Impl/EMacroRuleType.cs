/*
 * Declares a public enum of six implicitly numbered values, WAITING = 0 through ABORT = 5.
 */
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using garvito.ngp.Component;
using Drarerex.Logging;
using Drarerex.BaseTypes;
using Drarerex.Execution;

namespace garvito.ngp.BusinessLayer.Impl
{
    public enum EMacroRuleType
    {    
        /// <summary>
        /// Being the zero value, WAITING is the default.
        /// </summary>
        WAITING,
        ACTION,
        AFTER,
        TIMEOUT,
        CHECK,
        ABORT   
    }
}
