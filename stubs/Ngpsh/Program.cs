// Stand-in for the vendor's server shell ngpsh: its "backup" subcommands, as 025's BackupProcessor and
// RestoreProcessor run them:
//   ngpsh -ORBDefaultInitRef corbaloc:<endpoints> backup backupJson "<file>" <node> [local] [shared] [license] [tickets]
//   ngpsh -ORBDefaultInitRef corbaloc:<endpoints> backup restoreJson "<file>" <node> [local [delete_local]] [shared [delete_shared]] [license] [tickets]
// A backup writes the configuration packets of the node's local repository and of the shared database into a
// JSON file; a restore writes them back (creating or changing each, and removing what the backup does not hold
// where delete_local / delete_shared ask for it). The licence and the domain tickets are no part of the
// file here (the server stand-in holds no key and no tickets); the parts are named in it. Any other command
// is refused (exit 2); a failure is told on standard error (exit 1).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer._New;
using Newtonsoft.Json;
using File = System.IO.File;
using ConfigRepository = garvito.ru.InfraServer._New.ConfigRepository;
using omg.org.CosNaming;
using omg.org.CosTrading;

namespace Ngpsh
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 6 || args[0] != "-ORBDefaultInitRef" || !args[1].StartsWith("corbaloc:") || args[2] != "backup"
                || (args[3] != "backupJson" && args[3] != "restoreJson"))
            {
                Console.Error.WriteLine("ngpsh: only 'backup backupJson|restoreJson FILE NODE PARTS...' is served here");
                return 2;
            }
            string endpoints = args[1].Substring("corbaloc:".Length), file = args[4], node = args[5];
            var parts = new HashSet<string>(args.Skip(6));
            // no log of its own: the business layer's logger would write to the console and a file in the current folder
            ((log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository()).Configured = true;
            try
            {
                var root = garvito.ngp.Common.CorbaUtils.InitializeNamingServiceContainer(endpoints);
                var local = ((ConfigManager)root.FindExternalObject("hosts/" + node + "/ConfigManagement/Manager")).ConfigRepository();
                var shared = ((SharedDatabaseManager)root.FindExternalObject("SharedDatabaseManagement/Manager")).GetSharedRepository();
                if (args[3] == "backupJson")
                {
                    var backup = new Backup { Node = node, Parts = parts.ToList() };
                    if (parts.Contains("local"))
                        backup.Local = Read(local);
                    if (parts.Contains("shared"))
                        backup.Shared = Read(shared);
                    File.WriteAllText(file, JsonConvert.SerializeObject(backup, Formatting.Indented));
                    Console.WriteLine("backup of {0} ({1}) written to {2}", node, string.Join(" ", parts), file);
                }
                else
                {
                    var backup = JsonConvert.DeserializeObject<Backup>(File.ReadAllText(file));
                    if (parts.Contains("local") && backup.Local != null)
                        Write(local, backup.Local, parts.Contains("delete_local"));
                    if (parts.Contains("shared") && backup.Shared != null)
                        Write(shared, backup.Shared, parts.Contains("delete_shared"));
                    Console.WriteLine("backup {0} of {1} restored on {2}", file, backup.Node, node);
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("ngpsh: {0}", e.Message);
                return 1;
            }
        }

        private static List<Packet> Read(ConfigRepository repository)
        {
            return repository.GetAllNames().Select(name => Packet.From(repository.GetConfig(name))).ToList();
        }

        /// <summary>One commit: the backup's packets created or changed, the others removed where asked.</summary>
        private static void Write(ConfigRepository repository, List<Packet> packets, bool delete)
        {
            var current = repository.GetAllNames().ToDictionary(Packet.Key);
            var restored = packets.Select(p => p.ToIdl()).ToList();
            var none = new SConfigPacket[0];
            var removed = delete ? current.Where(c => packets.All(p => p.Name != c.Key))
                .Select(c => repository.GetConfigPart(c.Value, 0)).ToArray() : none;
            repository.Commit(new SChangeSet(restored.Where(p => !current.ContainsKey(Packet.Key(p.ServiceName))).ToArray(),
                restored.Where(p => current.ContainsKey(Packet.Key(p.ServiceName))).ToArray(), removed), "restore");
        }
    }

    public class Backup
    {
        public string Node;
        public List<string> Parts;
        public List<Packet> Local;
        public List<Packet> Shared;
    }

    /// <summary>A configuration packet as the file holds it; the offers' property values as text.</summary>
    public class Packet
    {
        public string Name;
        public int Mask;
        public string ContentType, Charset, Data;
        public SMetaConfig Meta;
        public List<Offer> Offers, MetaOffers;

        public class Offer
        {
            public string Name, InterfaceName;
            public Dictionary<string, string> Properties;
        }

        public static string Key(NameComponent[] name)
        {
            return string.Join("/", name.Select(c => string.IsNullOrEmpty(c.kind) ? c.id : c.id + "." + c.kind));
        }

        private static NameComponent[] Name2Cos(string key)
        {
            return key.Split('/').Select(part =>
            {
                int dot = part.LastIndexOf('.');
                return dot < 0 ? new NameComponent(part, "") : new NameComponent(part.Substring(0, dot), part.Substring(dot + 1));
            }).ToArray();
        }

        public static Packet From(SConfigPacket p)
        {
            return new Packet
            {
                Name = Key(p.ServiceName), Mask = p.Mask, ContentType = p.Main.ContentType, Charset = p.Main.Charset,
                Data = Convert.ToBase64String(p.Main.Data ?? new byte[0]), Meta = p.Meta,
                Offers = (p.Offers ?? new SOffer[0]).Select(From).ToList(), MetaOffers = (p.MetaOffers ?? new SOffer[0]).Select(From).ToList(),
            };
        }

        private static Offer From(SOffer o)
        {
            return new Offer { Name = o.Name, InterfaceName = o.InterfaceName,
                Properties = (o.Properties ?? new _Property[0]).ToDictionary(p => p.name, p => Convert.ToString(p.value.Value)) };
        }

        public SConfigPacket ToIdl()
        {
            return new SConfigPacket
            {
                Version = new SPacketVersion(""), ServiceName = Name2Cos(Name), Mask = Mask,
                Main = new SMainConfig(ContentType ?? "", Charset ?? "", Convert.FromBase64String(Data ?? "")), Meta = Meta,
                Offers = Offers.Select(ToIdl).ToArray(), MetaOffers = MetaOffers.Select(ToIdl).ToArray(),
            };
        }

        private static SOffer ToIdl(Offer o)
        {
            return new SOffer(o.Name, o.InterfaceName ?? "", o.Properties.Select(p => new _Property(p.Key, new omg.org.CORBA.Any(p.Value))).ToArray());
        }
    }
}
