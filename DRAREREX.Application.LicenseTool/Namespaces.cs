// Namespaces that 030's files name in usings and from which they use nothing; nothing declares them.
namespace DRAREREX.Framework.BaseUtils.Config
{
}

namespace DRAREREX.Framework.BaseUtils.Xml
{
}

namespace DRAREREX.BusinessLayer.Contracts.Base
{
}

namespace DRAREREX.BusinessLayer.Contracts.Activation
{
}
