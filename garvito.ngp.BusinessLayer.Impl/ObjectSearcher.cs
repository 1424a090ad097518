/*
 * Exposes a host's object searcher as a service component. The base class gets a path built from
 * the host name, and a factory for a unit at that same path. Ref hands out a Robust wrapper whose
 * lookup finds the searcher by Name in the host's config container.
 */
using System;
using ConfiguratorInterface;
using garvito.ngp.Common;
using garvito.ru.ORM;
using Drarerex.Ngp.Configurator;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using garvito.ngp.Component;
using garvito.ngp.Common.Logging;
namespace garvito.ngp.BusinessLayer.Impl
{
    class ObjectSearcher : ServiceComponent<ObjectSearcherUnit>
    {
        private Robust<garvito.ru.ORM.ObjectSearcher> _objectSearcher;
        private Host _node;
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="node">host this component belongs to</param>
        public ObjectSearcher(Host node)
            : base(
                node,
                String.Format("hosts/{0}/ObjectSearcher.0/ObjectSearcher", node.Name),
                new garvito.ngp.Common.Lazy<ObjectSearcherUnit>(() => new ObjectSearcherUnit(String.Format("hosts/{0}/ObjectSearcher.0/ObjectSearcher", node.Name), (IAdminHelper)node.AdminHelper)))
        {
            _node = node;
            // The lookup is passed as a lambda, so it runs inside Robust rather than here. A found
            // object that is not an ORM ObjectSearcher becomes null through the as cast.
            _objectSearcher = new Robust<garvito.ru.ORM.ObjectSearcher>(() => ((IAdminHelper)_node.AdminHelper).ConfigContainer.FindExternalObject(Name) as garvito.ru.ORM.ObjectSearcher);
        }

        public Robust<garvito.ru.ORM.ObjectSearcher> Ref { get { return _objectSearcher; } }

        protected override void OnConfigurationRemoved()
        {
            // Only a warning is logged, and nothing is released.
            Log.Warn("Should never be removed!");
        }
    }
}
