// Namespaces that files of 021 import and that declare nothing these files use; declared empty so
// that the imports resolve.
namespace Common_cs { }
namespace MMEndpoint_cs { }
namespace MMMonitor_cs { }
namespace MMStorage_cs { }
namespace NGPMMSSMonitor { }
namespace NGPMMSSSDK { }
namespace NGPMMSS_DATALib { }
namespace garvito.ru.mmss.MonitorContainer { }
namespace garvito.ru.MMSS.CommonR { }
namespace garvito.ru.MMSS.EndpointR { }
