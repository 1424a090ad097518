// Namespaces that files of 036 import and that declare nothing these files use; declared empty so
// that the imports resolve.
namespace garvito.ngp.Component.Encoder { }
namespace garvito.ngp.Common.Net { }
namespace CosTrading { }
namespace MMStorage { }
namespace FileBrowser { }
