// Namespaces that the first commit's 044 tests name in their usings and that hold none of the types they use
// (Core declares the first empty too, which does not carry across assemblies). Declared empty so the usings resolve.
namespace Drarerex.Localization.Utility { }
namespace garvito.ngp.Common.Sponsor.Exceptions { }
namespace garvito.ngp.BusinessLayer.Exception { }
namespace garvito.ngp.InfraServer.Monitoring { }
