/*
 * Describes a host's operating system and software as one IDL struct whose fields are sent in
 * order-number order, not declaration or memory order. AdditionalInfo goes last, as an unbounded
 * sequence of NameValuePair for extra entries. ComputerName is the only wide string, so it alone
 * can carry characters outside the narrow code set that the other strings use.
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
  [RepositoryID("IDL:garvito.ru/InfraServer/PlatformInfo:1.0")]
  public struct PlatformInfo : IIdlEntity
  {
    [WideChar(false)]
    [StringValue]
    [ExplicitSerializationOrderNr(0)]
    public string OsSysName;
    [WideChar(false)]
    [StringValue]
    [ExplicitSerializationOrderNr(1)]
    public string OsRelease;
    [WideChar(false)]
    [ExplicitSerializationOrderNr(2)]
    [StringValue]
    public string OsVersion;
    [ExplicitSerializationOrderNr(3)]
    [WideChar(false)]
    [StringValue]
    public string OsMachine;
    /// <summary>
    /// Marked wide, unlike its neighbours, so it is marshalled as an IDL wstring.
    /// </summary>
    [ExplicitSerializationOrderNr(4)]
    [StringValue]
    [WideChar(true)]
    public string ComputerName;
    [ExplicitSerializationOrderNr(5)]
    [StringValue]
    [WideChar(false)]
    public string NgpVersion;
    /// <summary>
    /// A bound of 0 makes this an unbounded sequence, and an empty array sends zero entries.
    /// </summary>
    [IdlSequence(0L)]
    [ExplicitSerializationOrderNr(6)]
    public NameValuePair[] AdditionalInfo;

    public PlatformInfo(string OsSysName, string OsRelease, string OsVersion, string OsMachine, string ComputerName, string NgpVersion, NameValuePair[] AdditionalInfo)
    {
      this.OsSysName = OsSysName;
      this.OsRelease = OsRelease;
      this.OsVersion = OsVersion;
      this.OsMachine = OsMachine;
      this.ComputerName = ComputerName;
      this.NgpVersion = NgpVersion;
      this.AdditionalInfo = AdditionalInfo;
    }
  }
}
