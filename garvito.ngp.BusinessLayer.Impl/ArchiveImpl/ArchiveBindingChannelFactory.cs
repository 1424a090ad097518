/*
 * Base for factories that create one binding channel on demand and hold a non-null binding name
 * for subclasses to use.
 */
using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    abstract class ArchiveBindingChannelFactory
    {
        public abstract IArchiveBindingChannel CreateChannel();

        protected string BindingName { get; private set; }
        protected ArchiveBindingChannelFactory(string bindingName)
        {
            BindingName = bindingName.ArgumentNotNull("bindingName");
        }
    }
}
