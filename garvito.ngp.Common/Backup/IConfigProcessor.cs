/*
 * Contract for a processor whose single call does its work and returns a string.
 */
namespace garvito.ngp.Common.Backup
{
    public interface IConfigProcessor
    {
        string DoWork();
    }
}
