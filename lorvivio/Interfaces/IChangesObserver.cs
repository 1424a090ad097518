/*
 * Notifications that a component update, a creation in a container, or a given number of removals
 * is expected.
 */
using garvito.ngp.BusinessLayer;

namespace lorvivio.Interfaces
{
    public interface IChangesObserver
    {
        void ExpectUpdate(IServiceComponent component);
        void ExpectCreate(IComponentContainer provider);
        void ExpectRemove(IComponentContainer provider, int count);
    }
}
