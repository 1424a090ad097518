using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using garvito.ngp.BusinessLayer;
using garvito.ngp.Common.Logging;
using lorvivio.Interfaces;

namespace lorvivio.Domain
{
    /// <summary>
    /// Counts the changes the commands of a batch wait for (an object added to or removed from a container,
    /// a component's configuration changed) and hears them come back from the server, so that a flush
    /// returns once the batch it committed is seen by the business layer.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public class ChangesObserver : IChangesObserver
    {
        private readonly object _lock = new object();
        private readonly Dictionary<IComponentContainer, int> _expectedAdds = new Dictionary<IComponentContainer, int>();
        private readonly Dictionary<IComponentContainer, int> _expectedRemoves = new Dictionary<IComponentContainer, int>();
        private readonly Dictionary<IServiceComponent, int> _expectedUpdates = new Dictionary<IServiceComponent, int>();

        public void ExpectUpdate(IServiceComponent component)
        {
            lock (_lock)
            {
                if (!_expectedUpdates.ContainsKey(component))
                {
                    _expectedUpdates[component] = 0;
                    component.ConfigurationChanged += onConfigurationChanged;
                }
                _expectedUpdates[component]++;
            }
        }

        public void ExpectCreate(IComponentContainer provider)
        {
            expect(_expectedAdds, provider, 1);
        }

        public void ExpectRemove(IComponentContainer provider, int count)
        {
            expect(_expectedRemoves, provider, count);
        }

        /// <summary>
        /// Waits until every expected change was heard or the timeout (ms) passed, then forgets them.
        /// True when all came.
        /// </summary>
        public bool WaitForChanges(int timeout)
        {
            lock (_lock)
            {
                var end = DateTime.UtcNow.AddMilliseconds(timeout);
                while (pending() > 0)
                {
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                    {
                        break;
                    }
                    Monitor.Wait(_lock, left);
                }

                var done = pending() == 0;
                if (!done)
                {
                    Log.Warn("{0} expected configuration changes did not come", pending());
                }
                foreach (var container in _expectedAdds.Keys.Union(_expectedRemoves.Keys))
                {
                    container.CollectionChanged -= onCollectionChanged;
                }
                foreach (var component in _expectedUpdates.Keys)
                {
                    component.ConfigurationChanged -= onConfigurationChanged;
                }
                _expectedAdds.Clear();
                _expectedRemoves.Clear();
                _expectedUpdates.Clear();
                return done;
            }
        }

        private void expect(Dictionary<IComponentContainer, int> expected, IComponentContainer provider, int count)
        {
            lock (_lock)
            {
                if (!_expectedAdds.ContainsKey(provider) && !_expectedRemoves.ContainsKey(provider))
                {
                    provider.CollectionChanged += onCollectionChanged;
                }
                int current;
                expected.TryGetValue(provider, out current);
                expected[provider] = current + count;
            }
        }

        private int pending()
        {
            return _expectedAdds.Values.Concat(_expectedRemoves.Values).Concat(_expectedUpdates.Values).Sum(count => Math.Max(count, 0));
        }

        private void onCollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            var container = sender as IComponentContainer;
            lock (_lock)
            {
                var expected = e.Action == CollectionChangeAction.Add ? _expectedAdds
                    : e.Action == CollectionChangeAction.Remove ? _expectedRemoves : null;
                if (container != null && expected != null && expected.ContainsKey(container))
                {
                    expected[container]--;
                    Monitor.PulseAll(_lock);
                }
            }
        }

        private void onConfigurationChanged(object sender, EventArgs e)
        {
            var component = sender as IServiceComponent;
            lock (_lock)
            {
                if (component != null && _expectedUpdates.ContainsKey(component))
                {
                    _expectedUpdates[component]--;
                    Monitor.PulseAll(_lock);
                }
            }
        }
    }
}
