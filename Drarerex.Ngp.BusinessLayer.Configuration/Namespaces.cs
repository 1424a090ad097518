/*
 * Namespaces that 043, 044 and 049 name in their usings and that hold none of the types they use (the vendor's
 * libraries behind them are not in the repo). Declared empty so that the usings resolve.
 */
namespace Drarerex.BaseTypes { }
namespace Drarerex.BusinessLayer.Configuratios.Converters { }
namespace Drarerex.Common { }
namespace Drarerex.CorbaHelpers { }
namespace Drarerex.Execution { }
namespace Drarerex.Frontend.Runtime.Processes { }
namespace Drarerex.Localization.PropertyGrid { }
namespace Drarerex.Localization.Utility { }
namespace Drarerex.Localization { }
namespace Drarerex.Logging { }
namespace Drarerex.Ngp.BusinessLayer.Common.Helpers { }
namespace Drarerex.Ngp.BusinessLayer.Configuration.ConfigurationElements { }
namespace Drarerex.Ngp.BusinessLayer.Configuration.Domain { }
namespace Drarerex.Ngp.BusinessLayer.Configuration.EventArgument { }
namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.Generic { }
namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel.SettingsComparer { }
namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel { }
namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl { }
namespace Drarerex.Ngp.BusinessLayer.Configuration.Locale { }
namespace Drarerex.Ngp.BusinessLayer.Configuration.NGPConfiguration { }
namespace Drarerex.Ngp.BusinessLayer.Configuration.ObjectModel { }
namespace Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo { }
namespace Drarerex.Ngp.BusinessLayer.Configuration.Parser.Rules { }
namespace Drarerex.Ngp.BusinessLayer.Configuration.Parser.Terms { }
namespace Drarerex.Ngp.BusinessLayer.Configuration.Parser { }
namespace Drarerex.Ngp.BusinessLayer.Configuration.Peers { }
namespace Drarerex.Ngp.BusinessLayer.Configuration.Serialization { }
namespace Drarerex.Ngp.BusinessLayer.Configuration.Utils { }
namespace Drarerex.Ngp.BusinessLayer.Configuration { }
namespace Drarerex.Ngp.BusinessLayer.ExportSession { }
namespace Drarerex.Ngp.BusinessLayer.Generic { }
namespace Drarerex.Ngp.BusinessLayer.Host { }
namespace Drarerex.Ngp.BusinessLayer.Impl.Generic { }
namespace Drarerex.Ngp.BusinessLayer.Mm { }
namespace Drarerex.Ngp.BusinessLayer.ServerAPI { }
namespace Drarerex.Ngp.BusinessLayer.Types { }
namespace Drarerex.Ngp.BusinessLayer { }
namespace Drarerex.Ngp.CommonInterface { }
namespace Drarerex.Ngp.Configurator { }
namespace Drarerex.Ngp.TimeManagement { }
namespace Drarerex.Security.BLL { }
