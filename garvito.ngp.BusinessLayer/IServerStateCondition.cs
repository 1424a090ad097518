/*
 * Condition data: a subject name and a ServerState.
 */
namespace garvito.ngp.BusinessLayer
{
    public interface IServerStateCondition
    {
        string Subject { get; set; }
        ServerState State { get; set; }
    }
}
