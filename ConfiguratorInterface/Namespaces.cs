// Namespaces that files of 006 import and that declare nothing these files use; declared empty so
// that the imports resolve.
namespace NGP.Components.ExecutionManager { }
namespace NGP.Components.Discovery { }
namespace garvito.ru.HostAgentComponent { }
namespace garvito.ru.Common { }
namespace garvito.ngp.Common.Graph { }
namespace garvito.ngp.Component.TraderAgentContract { }
