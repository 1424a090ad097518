// The server's side of a device's group memberships: a device object keeps them in its values ("Memberships",
// one "<group id> <member name>" a line, as 044's Host.AddMembership writes them), and the node's groups manager
// binds each member to its group as the object is committed, and unbinds them as they go or the object does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using garvito.ru.InfraServer._New;

namespace NgpServerStub
{
    public static class Memberships
    {
        private static readonly Dictionary<string, HashSet<Tuple<Guid, string>>> _held = new Dictionary<string, HashSet<Tuple<Guid, string>>>();

        /// <summary>The object's memberships now (none for a removed object, null packet) into the groups manager.</summary>
        public static void Take(GlobalServant groups, string obj, SConfigPacket? packet)
        {
            if (groups == null)
                return;
            var now = new HashSet<Tuple<Guid, string>>(packet == null ? Enumerable.Empty<Tuple<Guid, string>>() : Read(packet.Value));
            HashSet<Tuple<Guid, string>> before;
            lock (_held)
            {
                if (!_held.TryGetValue(obj, out before))
                    before = new HashSet<Tuple<Guid, string>>();
                _held[obj] = now;
            }
            foreach (var m in before.Except(now))
                groups.Unbind(Convert(m.Item1), m.Item2);
            foreach (var m in now.Except(before))
            {
                try { groups.Bind(Convert(m.Item1), m.Item2); }
                catch (garvito.ru.InfraServer.Global.XDoesNotExist) { }  // a group removed meanwhile
            }
        }

        private static IEnumerable<Tuple<Guid, string>> Read(SConfigPacket p)
        {
            if (p.Main.Data == null || p.Main.Data.Length == 0 || p.Main.Data[0] != (byte)'<')
                yield break;
            var value = (string)XDocument.Load(new MemoryStream(p.Main.Data)).Root.Elements("value")
                .FirstOrDefault(v => (string)v.Attribute("name") == "Memberships") ?? "";
            foreach (var line in value.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int space = line.IndexOf(' ');
                Guid group;
                if (space > 0 && Guid.TryParse(line.Substring(0, space), out group))
                    yield return Tuple.Create(group, line.Substring(space + 1));
            }
        }

        private static garvito.ru.Notification.Guid Convert(Guid id) { return new garvito.ru.Notification.Guid(id.ToByteArray()); }
    }
}
