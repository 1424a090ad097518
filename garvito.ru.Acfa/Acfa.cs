/*
 * The garvito.ru.Acfa IDL module, which no part declares: the access-control/fire-alarm device service
 * ("ACFA.<id>/ACFADevice") that 044's ACFADeviceBase drives with JSON strings: its units, actions, states,
 * events, visualisations and icon files.
 */
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.Acfa
{
    [RepositoryID("IDL:garvito.ru/Acfa/ACFADevice:1.0")]
    [InterfaceType(IdlTypeInterface.ConcreteInterface)]
    public interface ACFADevice : IIdlEntity
    {
        [FromIdlName("DestroyObjectFromBL")]
        void DestroyObjectFromBL([StringValue, WideChar(false)] string uids);

        [FromIdlName("LoadConfigCalledFromBL")]
        bool LoadConfigCalledFromBL([StringValue, WideChar(false)] string guid);

        [FromIdlName("ApplySettings")]
        bool ApplySettings([StringValue, WideChar(true)] string json);

        [FromIdlName("AcquireMapActions")]
        void AcquireMapActions([StringValue, WideChar(false)] string uid, [StringValue, WideChar(true)] out string json);

        [FromIdlName("PerformAction")]
        void PerformAction([StringValue, WideChar(true)] string request, [StringValue, WideChar(true)] out string result);

        [FromIdlName("GetEventsAndStates")]
        void GetEventsAndStates([StringValue, WideChar(false)] string uids, [StringValue, WideChar(true)] out string json);

        [FromIdlName("GetUnitStates")]
        void GetUnitStates([StringValue, WideChar(false)] string uid, [StringValue, WideChar(true)] out string json);

        [FromIdlName("GetVisualisations")]
        void GetVisualisations([StringValue, WideChar(false)] string uids, [StringValue, WideChar(true)] out string json);

        [FromIdlName("GetFile")]
        void GetFile([StringValue, WideChar(false)] string name, [StringValue, WideChar(false)] out string base64);
    }
}
