/*
 * Contract that writes an ISerializable configuration and reads back one of a requested type.
 */
using System.Runtime.Serialization;

namespace garvito.ngp.Common.Backup
{
    public interface IConfigSerializer
    {
        void Serialize(ISerializable config);
        T Deserialize<T>() where T : ISerializable;
    }
}
