using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using garvito.ngp.ExecutionManager;
using garvito.ngp.GPIO;
using garvito.ngp.Component;
using Drarerex.Logging;
using Drarerex.BaseTypes;
using garvito.ngp.BusinessLayer.Configuration;
using Drarerex.Localization;
using Drarerex.Frontend.Runtime.Processes;
using Drarerex.BusinessLayer.Configuratios.Converters;
using garvito.ru.MMEVENTHANDLER;
using Drarerex.Execution;

namespace garvito.ngp.BusinessLayer.Impl
{
}
