/*
 * IVersionableConfig carries a string Revision. ISharedConfig adds read-only access to the
 * INvrLogicConfig settings.
 */
using Drarerex.Ngp.BusinessLayer.Configuration;


namespace garvito.ngp.BusinessLayer
{
    public interface IVersionableConfig
    {
        string Revision { get; set; }
    }
    public interface ISharedConfig : IVersionableConfig
    {
        INvrLogicConfig NvrLogic { get; }
    }
}
