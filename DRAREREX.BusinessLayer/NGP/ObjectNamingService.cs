namespace DRAREREX.BusinessLayer.NGP
{
    /// <summary>The naming of the system's objects for the user, registered by the programs at their start; the licence tool asks it nothing.</summary>
    public interface IObjectNamingService
    {
    }

    public class ObjectNamingService : IObjectNamingService
    {
    }
}
