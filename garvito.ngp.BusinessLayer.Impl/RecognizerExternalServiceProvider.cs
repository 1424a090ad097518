/*
 * Plugs external recognizers into the typed service framework. Each factory request gets a new
 * RecognizerExternalFactory bound to the host, and deletion is passed on to the entity itself.
 */
using Drarerex.Ngp.BusinessLayer.Configuration;
using garvito.ngp.BusinessLayer;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class RecognizerExternalServiceProvider : TypedServiceProvider<IRecognizerExternal>
    {
        public RecognizerExternalServiceProvider(Host host)
            :
            base(host)
        {
        }

        public override IConfigurableFactoryMethod CreateFactoryMethod()
        {
            return new RecognizerExternalFactory(HostImpl);
        }

        public override void Delete(IRecognizerExternal t)
        {
            var entity = t as RealtimeRecognizerExternal;
            // Objects that are not RealtimeRecognizerExternal are ignored without error.
            if (entity != null)
            {
                entity.DeleteService();
            }
        }
    }
}
