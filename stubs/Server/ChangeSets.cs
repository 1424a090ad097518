// Part of the server stand-in's backups and revisions (Backup.cs), which the ngpsh stand-in (stubs/Ngpsh) compiles
// too: the changeset that makes a repository hold the target packets (names compared without their node prefix).
using System.Collections.Generic;
using System.Linq;
using garvito.ru.InfraServer._New;
using omg.org.CosNaming;

namespace NgpServerStub
{
    public static class ChangeSets
    {
        /// <summary>
        /// The target packets missing from the current ones created, those whose version differs overwritten whole
        /// (under the current version), and, where removeOthers, the current ones the target lacks removed.
        /// </summary>
        public static SChangeSet ToTarget(IEnumerable<SConfigPacket> current, IEnumerable<SConfigPacket> target, bool removeOthers)
        {
            var now = current.ToDictionary(p => Key(p.ServiceName));
            var wanted = target.ToDictionary(p => Key(p.ServiceName));
            var created = new List<SConfigPacket>();
            var modified = new List<SConfigPacket>();
            foreach (var t in wanted)
            {
                SConfigPacket c;
                if (!now.TryGetValue(t.Key, out c))
                    created.Add(t.Value);
                else if (c.Version.Id != t.Value.Version.Id)
                {
                    SConfigPacket p = t.Value;
                    p.Version = new SPacketVersion(c.Version.Id);
                    p.Mask = CONF_ALL.ConstVal;
                    modified.Add(p);
                }
            }
            var removed = removeOthers ? now.Where(c => !wanted.ContainsKey(c.Key)).Select(c => c.Value) : new SConfigPacket[0];
            return new SChangeSet(created.ToArray(), modified.ToArray(), removed.ToArray());
        }

        /// <summary>"type/id" of a name, its "hosts/&lt;node&gt;/" prefix left out.</summary>
        private static string Key(NameComponent[] name)
        {
            var local = name.Length > 2 && name[0].id == "hosts" ? name.Skip(2) : name;
            return string.Join("/", local.Select(c => string.IsNullOrEmpty(c.kind) ? c.id : c.id + "." + c.kind));
        }
    }
}
