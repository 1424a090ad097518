// The export session's Setting union that MMContext and Session.Start carry; no file declared it. Its
// branches come in with the parts that set them.
namespace garvito.ru.MMSS.Export
{
    [global::System.Serializable]
    [global::Ch.Elca.Iiop.Idl.IdlUnion]
    [global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/Export/Setting:1.0")]
    public struct Setting : global::Ch.Elca.Iiop.Idl.IIdlEntity
    {
    }
}
