/*
 * Declares a public enum whose explicit CE_NONE = 0 makes CE_MACRO 1 and CE_GROUP 2.
 */
using garvito.ngp.Common;
using garvito.ngp.Component;
using Drarerex.Logging;
using Drarerex.BaseTypes;
using Drarerex.Localization;
using omg.org.CosTrading;
using Drarerex.Execution;
using System.Xml.Serialization;

namespace garvito.ngp.BusinessLayer.Impl
{
    public enum ECounterExtensionType
    {
        /// <summary>
        /// Zero value and therefore the default for this type.
        /// </summary>
        CE_NONE = 0,
        CE_MACRO,
        CE_GROUP
    }
}
