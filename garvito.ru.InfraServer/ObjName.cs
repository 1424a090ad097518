/*
 * An object name paired with a display name. Name is a narrow IDL string while FriendlyName is a
 * wide one, so only FriendlyName can carry characters beyond the narrow code set.
 */
using Ch.Elca.Iiop.Idl;
using System;
using System.Runtime.InteropServices;

namespace garvito.ru.InfraServer
{
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStruct]
  [RepositoryID("IDL:garvito.ru/InfraServer/ObjName:1.0")]
  [ExplicitSerializationOrdered]
  public struct ObjName : IIdlEntity
  {
    [WideChar(false)]
    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    public string Name;
    [ExplicitSerializationOrderNr(1)]
    [WideChar(true)]
    [StringValue]
    public string FriendlyName;

    public ObjName(string Name, string FriendlyName)
    {
      this.Name = Name;
      this.FriendlyName = FriendlyName;
    }
  }
}
