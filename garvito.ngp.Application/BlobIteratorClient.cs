using System.IO;
using garvito.ru.InfraServer._New;

namespace garvito.ngp.Application
{
    /// <summary>
    /// Reads a configuration document that came in a config packet.
    /// </summary>
    public static class BlobIteratorClient
    {
        public static Stream ToStream(SMainConfig blob)
        {
            return new MemoryStream(blob.Data ?? new byte[0], false);
        }
    }
}
