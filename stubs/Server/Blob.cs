// Stand-in for the vendor server's blob iterator (garvito.ru.InfraServer.BlobIterator), in which backups travel:
// a byte array served in pieces, with its length and SHA-256 hash; Destroy drops it. Read pulls a peer's blob
// whole. The ngpsh stand-in (stubs/Ngpsh) compiles this file too, to serve the blobs it restores.
using System;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Security.Cryptography;
using garvito.ru.InfraServer;

namespace NgpServerStub
{
    public class BlobServant : MarshalByRefObject, BlobIterator
    {
        private readonly byte[] _data;

        public BlobServant(byte[] data) { _data = data; }

        public override object InitializeLifetimeService() { return null; }

        public void GetInfo(out long length, out string hash, out string hashAlgo)
        {
            length = _data.Length;
            using (var sha = SHA256.Create())
                hash = string.Concat(sha.ComputeHash(_data).Select(b => b.ToString("x2")));
            hashAlgo = "SHA-256";
        }

        public byte[] GetContent(long offset, int size)
        {
            var piece = new byte[Math.Max(0, Math.Min(size, _data.Length - offset))];
            Array.Copy(_data, offset, piece, 0, piece.Length);
            return piece;
        }

        public void Destroy() { RemotingServices.Disconnect(this); }

        public static byte[] Read(BlobIterator it)
        {
            long length;
            string hash, algo;
            it.GetInfo(out length, out hash, out algo);
            var data = new MemoryStream();
            while (data.Length < length)
            {
                byte[] piece = it.GetContent(data.Length, (int)Math.Min(65536, length - data.Length));
                if (piece.Length == 0)
                    throw new IOException("the blob ended before its length");
                data.Write(piece, 0, piece.Length);
            }
            it.Destroy();
            return data.ToArray();
        }
    }
}
