// Stand-in for the vendor server's configuration history and backups (garvito.ru.InfraServer._New.ConfigRepository's
// revisions, ConfigManager and SharedDatabaseManager Backup/Restore): a repository keeps each revision a commit makes
// (its number, comment and time, and its packets as they are after it), from revision 0, the empty repository it
// starts as. Revert commits the difference back to an earlier revision's packets, with the caller's comment, so the
// revert is a revision of its own and its changes are told as a commit's. A backup is the packets as a blob (the
// server's own form: binary-serialized); a restore puts a blob's packets back the same way as a revert.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using garvito.ru.InfraServer._New;

namespace NgpServerStub
{
    public partial class ConfigRepo
    {
        private class Revision
        {
            public SIdSet IdSet;
            public string Comment, Timestamp;
            public Dictionary<string, SConfigPacket> Packets;
        }

        private readonly List<Revision> _history = new List<Revision>
        {
            new Revision { IdSet = new SIdSet("0", 0), Comment = "", Timestamp = Idl.Now(), Packets = new Dictionary<string, SConfigPacket>() }
        };

        /// <summary>Keeps the revision a commit made; called under the packets' lock.</summary>
        private void Record(SIdSet revision, string comment, string timestamp)
        {
            _history.Add(new Revision { IdSet = revision, Comment = comment ?? "", Timestamp = timestamp, Packets = new Dictionary<string, SConfigPacket>(_packets) });
        }

        public SIdSet Head { get { lock (_packets) return _history.Last().IdSet; } }
        public SIdSet Tail { get { lock (_packets) return _history.First().IdSet; } }

        /// <summary>The revisions from one to the other, oldest first; each names the one before it as its parent.</summary>
        public SRevisionInfo[] GetRevisionInfo(SIdSet from, SIdSet _to)
        {
            lock (_packets)
            {
                var infos = new List<SRevisionInfo>();
                var parents = new SRevisionInfo[0];
                foreach (Revision r in _history.Where(r => r.IdSet.Number >= from.Number && r.IdSet.Number <= _to.Number))
                {
                    infos.Add(new SRevisionInfo(r.IdSet, r.Comment, r.Timestamp, new string[0], parents));
                    parents = new[] { new SRevisionInfo(r.IdSet, r.Comment, r.Timestamp, new string[0], new SRevisionInfo[0]) };
                }
                return infos.ToArray();
            }
        }

        public void Revert(SIdSet revision, string comment)
        {
            IEnumerable<SConfigPacket> target;
            lock (_packets)
            {
                Revision r = _history.FirstOrDefault(h => h.IdSet.Number == revision.Number);
                if (r == null)
                    throw new garvito.ru.InfraServer.InvalidRevisionInfo();
                target = r.Packets.Values;
            }
            PutBack(target, comment);
        }

        public SConfigPacket[] GetAllConfig() { return Packets(); }

        public bool IsEmpty()
        {
            lock (_packets)
                return _packets.Count == 0;
        }

        /// <summary>The packets as a backup blob.</summary>
        public byte[] Save()
        {
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, Packets());
            return stream.ToArray();
        }

        /// <summary>Puts a backup blob's packets back.</summary>
        public void Load(byte[] blob, string comment)
        {
            var packets = (SConfigPacket[])new BinaryFormatter().Deserialize(new MemoryStream(blob));
            PutBack(packets, comment);
        }

        /// <summary>Commits what makes the repository hold the target packets, and nothing else.</summary>
        private void PutBack(IEnumerable<SConfigPacket> target, string comment)
        {
            Commit(ChangeSets.ToTarget(Packets(), target, true), comment);
        }
    }
}
