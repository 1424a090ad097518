// Namespaces that files of 043 and 044 import and that hold nothing these files use; declared empty so that
// the imports resolve. (garvito.ngp.BusinessLayer.Common, .Configuration, .Exception and the like are not
// declared: inside the business layer's namespaces they would hide garvito.ngp.Common, System.Exception ...;
// the files that import them drop the import instead.)
namespace garvito.ngp.BusinessLayer.mmss { }
namespace garvito.ngp.BusinessLayer.NetCore { }
namespace garvito.ngp.BusinessLayer.Replication { }
namespace garvito.ngp.BusinessLayer.Oam { }
namespace garvito.ngp.BusinessLayer.Local { }
namespace garvito.ngp.BusinessLayer.GPIO { }
namespace garvito.ngp.BusinessLayer.Exceptions { }
namespace garvito.ngp.mmss.iface { }
namespace garvito.ngp.Common.Structures { }
namespace garvito.ru.Classes { }
namespace garvito.ru.Vmda { }
