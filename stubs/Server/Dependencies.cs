// Stand-in for the vendor server's execution manager (continued): starting an object with its dependencies
// starts the objects its configuration names as dependencies first (theirs before them), and stopping one with
// its dependants stops the objects that depend on it first, each by the same rules as a single start or stop.
using System.Collections.Generic;
using System.Linq;
using garvito.ru.InfraServer._New;
using omg.org.CosNaming;

namespace NgpServerStub
{
    public partial class ExecutionManagerServant
    {
        public void Start(NameComponent[] theName, bool withDependencies)
        {
            string item = ItemName(theName);
            if (withDependencies)
                foreach (string dependency in Related(item, true))
                    Set(dependency, true);
            Set(item, true);
        }

        public void _Stop(NameComponent[] theName, bool withDependants)
        {
            string item = ItemName(theName);
            if (withDependants)
                foreach (string dependant in Related(item, false))
                    Set(dependant, false);
            Set(item, false);
        }

        /// <summary>
        /// The node's objects the item depends on (dependencies) or that depend on it, each after those it
        /// reaches in turn, without the item; an object is taken once, so a loop of dependencies ends.
        /// </summary>
        private List<string> Related(string item, bool dependencies)
        {
            var order = new List<string>();
            Visit(item, dependencies, new HashSet<string>(), order);
            order.Remove(item);
            return order;
        }

        private void Visit(string item, bool dependencies, HashSet<string> seen, List<string> order)
        {
            if (!seen.Add(item))
                return;
            IEnumerable<string> next = dependencies
                ? Dependencies(_node.LocalPacket(item)).ToArray()
                : _node.LocalConfig.Packets().Where(p => Dependencies(p).Contains(item))
                    .Select(p => "hosts/" + _node.Name + "/" + Idl.Key(p.ServiceName)).ToArray();
            foreach (string other in next)
                Visit(other, dependencies, seen, order);
            order.Add(item);
        }

        private IEnumerable<string> Dependencies(SConfigPacket packet)
        {
            return (packet.Meta.Dependencies ?? new NameComponent[0][]).Select(ItemName);
        }
    }
}
