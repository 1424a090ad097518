/*
 * A pair of narrow IDL strings, marshalled name first and then value as the order numbers fix. It
 * is the element type of open-ended key/value lists such as PlatformInfo.AdditionalInfo.
 */
using Ch.Elca.Iiop.Idl;
using System;
using System.Runtime.InteropServices;

namespace garvito.ru.InfraServer
{
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [IdlStruct]
  [RepositoryID("IDL:garvito.ru/InfraServer/NameValuePair:1.0")]
  public struct NameValuePair : IIdlEntity
  {
    [ExplicitSerializationOrderNr(0)]
    [WideChar(false)]
    [StringValue]
    public string name;
    [WideChar(false)]
    [StringValue]
    [ExplicitSerializationOrderNr(1)]
    public string value;

    public NameValuePair(string name, string value)
    {
      this.name = name;
      this.value = value;
    }
  }
}
