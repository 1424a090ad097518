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
    /// Counts the changes the commands of a batch wait for (objects added to or removed from a container, a
    /// component's configuration changed) and hears them come back, so that a flush returns once the batch it
    /// committed is seen by the business layer. A container once named stays heard: a deletion that the business
    /// layer applies to its container before it returns is heard before the command names it.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public class ChangesObserver : IChangesObserver
    {
        private readonly object _lock = new object();
        private readonly HashSet<IComponentContainer> _heard = new HashSet<IComponentContainer>();
        private readonly Dictionary<IComponentContainer, int> _adds = new Dictionary<IComponentContainer, int>();
        private readonly Dictionary<IComponentContainer, int> _removes = new Dictionary<IComponentContainer, int>();
        private readonly Dictionary<IServiceComponent, int> _updates = new Dictionary<IServiceComponent, int>();

        public void ExpectUpdate(IServiceComponent component)
        {
            lock (_lock)
            {
                if (!_updates.ContainsKey(component))
                {
                    _updates[component] = 0;
                    component.ConfigurationChanged += onConfigurationChanged;
                }
                _updates[component]++;
            }
        }

        public void ExpectCreate(IComponentContainer provider)
        {
            expect(_adds, provider, 1);
        }

        public void ExpectRemove(IComponentContainer provider, int count)
        {
            expect(_removes, provider, count);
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
                foreach (var component in _updates.Keys)
                {
                    component.ConfigurationChanged -= onConfigurationChanged;
                }
                _adds.Clear();
                _removes.Clear();
                _updates.Clear();
                return done;
            }
        }

        private void expect(Dictionary<IComponentContainer, int> expected, IComponentContainer provider, int count)
        {
            lock (_lock)
            {
                if (_heard.Add(provider))
                {
                    provider.CollectionChanged += onCollectionChanged;
                }
                int current;
                expected.TryGetValue(provider, out current);
                expected[provider] = current + count;
            }
        }

        /// <summary>Changes expected and not heard yet (a change heard before it was expected counts too).</summary>
        private int pending()
        {
            return _adds.Values.Concat(_removes.Values).Concat(_updates.Values).Sum(count => Math.Max(count, 0));
        }

        private void onCollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            var container = sender as IComponentContainer;
            lock (_lock)
            {
                var heard = e.Action == CollectionChangeAction.Add ? _adds : e.Action == CollectionChangeAction.Remove ? _removes : null;
                if (container != null && heard != null)
                {
                    int current;
                    heard.TryGetValue(container, out current);
                    heard[container] = current - 1;
                    Monitor.PulseAll(_lock);
                }
            }
        }

        private void onConfigurationChanged(object sender, EventArgs e)
        {
            var component = sender as IServiceComponent;
            lock (_lock)
            {
                if (component != null && _updates.ContainsKey(component))
                {
                    _updates[component]--;
                    Monitor.PulseAll(_lock);
                }
            }
        }
    }
}
