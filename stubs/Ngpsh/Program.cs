// Stand-in for the vendor's shell ngpsh (not in the repo), as far as 002 BackupTool and 025's backup processors
// run it; each command is done on the server (stubs/Server or a real node) through its interfaces:
//   ngpsh -ORBDefaultInitRef corbaloc:<endpoints> backup backupJson "<file|folder>" <host> [local] [shared] [license] [tickets]
//       writes the host's configuration as JSON to the file (to <folder>/<host>.json for a folder): "Local" and
//       "Shared" the packets of the node's and the domain's repositories, "License" the node's key (base64),
//       "Tickets" the domain's tickets;
//   ngpsh -ORBDefaultInitRef corbaloc:<endpoints> backup restoreJson "<file>" <host> [local [delete_local]] [shared [delete_shared]] [license] [tickets]
//       puts the parts named back: a repository's packets as one commit (with delete_*, the packets the backup
//       lacks are removed), the key pushed to the node's licence service, the tickets distributed to the domain;
//   ngpsh -ORBInitRef NameService=corbaloc:<endpoints>/NameService --command backup restore "<folder>" <host>[,<host>...]
//       the old format: each host's file <folder>/<host> (a blob of its configuration manager's Backup) and
//       <folder>/SHAREDDB (the shared database's) handed back to their Restore;
//   ngpsh -ORBInitRef NameService=corbaloc:<endpoints>/NameService --command <manager> revinfo
//   ngpsh -ORBInitRef NameService=corbaloc:<endpoints>/NameService --command <manager> revert <revision> "<comment>"
//       the revisions of the repository of the manager named (hosts/<node>/ConfigManagement/Manager or
//       SharedDatabaseManagement/Manager), oldest first, a line each: "-->" on the current one, "rev:<n>", the
//       time in seconds since 1970, and from column 40 the comment; revert commits an earlier revision back.
// "--command" may stand before the command or not. A failure is told on both streams, with exit code 1: the
// backup processors read the error stream, the revert the output.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using Ch.Elca.Iiop;
using garvito.ngp.Common;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer._New;
using garvito.ru.InfraServer.LicenseService_package;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using NgpServerStub;
using omg.org.CORBA;
using omg.org.CosNaming;
using ConfigRepository = garvito.ru.InfraServer._New.ConfigRepository;
using File = System.IO.File;

namespace Ngpsh
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var words = args.ToList();
            string endpoints = null;
            for (int i = 0; i + 1 < words.Count; )
            {
                if (words[i] == "-ORBDefaultInitRef" || words[i] == "-ORBInitRef")
                {
                    endpoints = words[i + 1].Substring(words[i + 1].IndexOf("corbaloc:", StringComparison.Ordinal) + "corbaloc:".Length);
                    if (endpoints.EndsWith("/NameService", StringComparison.Ordinal))
                        endpoints = endpoints.Substring(0, endpoints.Length - "/NameService".Length);
                    words.RemoveRange(i, 2);
                }
                else
                    i++;
            }
            words.Remove("--command");
            if (endpoints == null || words.Count < 2)
                return Fail("usage: ngpsh -ORBDefaultInitRef corbaloc:<endpoints> [--command] <command> ...", 2);
            try
            {
                ChannelServices.RegisterChannel(new IiopChannel(0), false);
                var ns = (NamingContextExt)CorbaInit.GetInit().GetNameService(endpoints);
                string command = words[0] + " " + words[1];
                if (command == "backup backupJson" && words.Count >= 4)
                    BackupJson(ns, words[2], words[3], words.Skip(4).ToArray());
                else if (command == "backup restoreJson" && words.Count >= 4)
                    RestoreJson(ns, words[2], words[3], words.Skip(4).ToArray());
                else if (command == "backup restore" && words.Count >= 4)
                    RestoreOld(ns, words[2], words[3].Split(','));
                else if (words[1] == "revinfo")
                    RevInfo(Repository(ns, words[0]));
                else if (words[1] == "revert" && words.Count >= 3)
                    Repository(ns, words[0]).Revert(new SIdSet(words[2], int.Parse(words[2], CultureInfo.InvariantCulture)), words.Count > 3 ? words[3] : "");
                else
                    return Fail("ngpsh: unknown command: " + string.Join(" ", words), 2);
                return 0;
            }
            catch (Exception e)
            {
                return Fail("ngpsh: " + string.Join(" ", words) + ": " + e.GetType().Name + ": " + e.Message, 1);
            }
        }

        private static int Fail(string message, int code)
        {
            Console.WriteLine(message);
            Console.Error.WriteLine(message);
            return code;
        }

        private static T Resolve<T>(NamingContextExt ns, string name) where T : class
        {
            var found = ns.resolve_str(name) as T;
            if (found == null)
                throw new InvalidOperationException(name + " is no " + typeof(T).Name);
            return found;
        }

        private const string SharedManager = "SharedDatabaseManagement/Manager";

        private static string LocalManager(string host)
        {
            return "hosts/" + host + "/ConfigManagement/Manager";
        }

        private static ConfigRepository LocalRepository(NamingContextExt ns, string host)
        {
            return Resolve<ConfigManager>(ns, LocalManager(host)).ConfigRepository();
        }

        private static ConfigRepository SharedRepository(NamingContextExt ns)
        {
            return Resolve<SharedDatabaseManager>(ns, SharedManager).GetSharedRepository();
        }

        /// <summary>The repository of a configuration manager or of the shared database's manager.</summary>
        private static ConfigRepository Repository(NamingContextExt ns, string manager)
        {
            object found = ns.resolve_str(manager);
            if (found is ConfigManager)
                return ((ConfigManager)found).ConfigRepository();
            if (found is SharedDatabaseManager)
                return ((SharedDatabaseManager)found).GetSharedRepository();
            throw new InvalidOperationException(manager + " is no configuration manager");
        }

        private static readonly JsonSerializer Json = JsonSerializer.Create(new JsonSerializerSettings
            { Converters = { new AnyConverter() } });

        private static void BackupJson(NamingContextExt ns, string file, string host, string[] parts)
        {
            var backup = new JObject { { "Host", host } };
            if (parts.Contains("local"))
                backup["Local"] = JToken.FromObject(LocalRepository(ns, host).GetAllConfig(), Json);
            if (parts.Contains("shared"))
                backup["Shared"] = JToken.FromObject(SharedRepository(ns).GetAllConfig(), Json);
            if (parts.Contains("license"))
                backup["License"] = Convert.ToBase64String(Resolve<LicenseService>(ns, "hosts/" + host + "/LicenseService/Server").GetKeyBitstream());
            if (parts.Contains("tickets"))
                backup["Tickets"] = JToken.FromObject(Resolve<HostAgent>(ns, "HostAgent/HostAgent").GetDomain().GetTickets(), Json);
            if (Directory.Exists(file))
                file = Path.Combine(file, host + ".json");
            File.WriteAllText(file, backup.ToString());
        }

        private static void RestoreJson(NamingContextExt ns, string file, string host, string[] parts)
        {
            var backup = JObject.Parse(File.ReadAllText(file));
            if (parts.Contains("local") && backup["Local"] != null)
                Restore(LocalRepository(ns, host), backup["Local"], parts.Contains("delete_local"));
            if (parts.Contains("shared") && backup["Shared"] != null)
                Restore(SharedRepository(ns), backup["Shared"], parts.Contains("delete_shared"));
            if (parts.Contains("license") && !string.IsNullOrEmpty((string)backup["License"]))
                Resolve<LicenseService>(ns, "hosts/" + host + "/LicenseService/Server")
                    .DistributeLicenseKey(new DistributeArgs(true, Convert.FromBase64String((string)backup["License"])));
            if (parts.Contains("tickets") && backup["Tickets"] != null)
                Resolve<HostAgent>(ns, "HostAgent/HostAgent").GetDomain().DistributeTickets(backup["Tickets"].ToObject<Ticket[]>(Json));
        }

        private static void Restore(ConfigRepository repository, JToken packets, bool deleteOthers)
        {
            SChangeSet changes = ChangeSets.ToTarget(repository.GetAllConfig(), packets.ToObject<SConfigPacket[]>(Json), deleteOthers);
            if (changes.Created.Length + changes.Modified.Length + changes.Removed.Length > 0)
                repository.Commit(changes, "Restored from backup");
        }

        private static void RestoreOld(NamingContextExt ns, string folder, string[] hosts)
        {
            foreach (string host in hosts)
                Resolve<ConfigManager>(ns, LocalManager(host)).Restore(new BlobServant(File.ReadAllBytes(Path.Combine(folder, host))));
            string shared = Path.Combine(folder, "SHAREDDB");
            if (File.Exists(shared))
                Resolve<SharedDatabaseManager>(ns, SharedManager).Restore(new BlobServant(File.ReadAllBytes(shared)));
        }

        private static void RevInfo(ConfigRepository repository)
        {
            SIdSet current = repository.Current;
            foreach (SRevisionInfo r in repository.GetRevisionInfo(repository.Tail, repository.Head))
            {
                long seconds = (long)(r.Timestamp.ParsePosixTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
                string head = string.Format(CultureInfo.InvariantCulture, "{0} rev:{1} {2}", r.IdSet.Id == current.Id ? "-->" : "   ", r.IdSet.Id, seconds);
                Console.WriteLine(head.PadRight(40) + r.Comment);
            }
        }
    }

    /// <summary>A CORBA any in JSON: the CLR type of its value, the value and its type code (by the code's fields).</summary>
    public class AnyConverter : JsonConverter
    {
        private static readonly JsonSerializer TypeCodes = JsonSerializer.Create(new JsonSerializerSettings
            { ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false } });

        public override bool CanConvert(Type objectType) { return objectType == typeof(Any); }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var any = (Any)value;
            writer.WriteStartObject();
            writer.WritePropertyName("Type");
            writer.WriteValue(any.Value == null ? null : any.Value.GetType().FullName + ", " + any.Value.GetType().Assembly.GetName().Name);
            writer.WritePropertyName("Value");
            serializer.Serialize(writer, any.Value);
            writer.WritePropertyName("TypeCode");
            TypeCodes.Serialize(writer, any.Type);
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            var o = JObject.Load(reader);
            string type = (string)o["Type"];
            return new Any(type == null ? null : o["Value"].ToObject(Type.GetType(type, true), serializer),
                o["TypeCode"].ToObject<omg.org.CORBA.TypeCode>(TypeCodes));
        }
    }
}
