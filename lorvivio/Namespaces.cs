// Namespaces that lorvivio's files name in usings and nothing declares; none of their types is used.
namespace lorvivio.Core { }
namespace garvito.ngp.BusinessLayer.Replication { }
namespace garvito.ngp.BusinessLayer.Notification { }
namespace garvito.ngp.BusinessLayer.Common.Configuration { }
namespace garvito.ngp.Common.Configuration { }
