/*
 * A snapshot of one host's state as one IDL struct of narrow strings and enum values, marshalled
 * strictly by order number from Source through SystemIntegrity. State and PrevState share the
 * EHostState type and are set independently. The constructor copies every argument unchanged and
 * checks nothing, so PrevState may equal State. SystemIntegrity uses the same enum as
 * SystemIntegrityStatus.State.
 */
using Ch.Elca.Iiop.Idl;
using System;
using System.Runtime.InteropServices;

namespace garvito.ru.InfraServer
{
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [RepositoryID("IDL:garvito.ru/InfraServer/HostStatus:1.0")]
  [IdlStruct]
  public struct HostStatus : IIdlEntity
  {
    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(false)]
    public string Source;
    [WideChar(false)]
    [StringValue]
    [ExplicitSerializationOrderNr(1)]
    public string HostName;
    [ExplicitSerializationOrderNr(2)]
    [WideChar(false)]
    [StringValue]
    public string DomainName;
    [ExplicitSerializationOrderNr(3)]
    public EHostState State;
    [ExplicitSerializationOrderNr(4)]
    public EHostState PrevState;
    /// <summary>
    /// Like SharedDBRevision, this is opaque text, and no format is parsed here.
    /// </summary>
    [StringValue]
    [WideChar(false)]
    [ExplicitSerializationOrderNr(5)]
    public string Timestamp;
    [ExplicitSerializationOrderNr(6)]
    [WideChar(false)]
    [StringValue]
    public string Endpoints;
    /// <summary>
    /// Kept apart from Endpoints as a second, separate endpoint string.
    /// </summary>
    [WideChar(false)]
    [ExplicitSerializationOrderNr(7)]
    [StringValue]
    public string NativeBLEndpoints;
    [ExplicitSerializationOrderNr(8)]
    [WideChar(false)]
    [StringValue]
    public string Certificate;
    [ExplicitSerializationOrderNr(9)]
    [StringValue]
    [WideChar(false)]
    public string SharedDBRevision;
    [ExplicitSerializationOrderNr(10)]
    public ESystemIntegrityState SystemIntegrity;

    public HostStatus(string Source, string HostName, string DomainName, EHostState State, EHostState PrevState, string Timestamp, string Endpoints, string NativeBLEndpoints, string Certificate, string SharedDBRevision, ESystemIntegrityState SystemIntegrity)
    {
      this.Source = Source;
      this.HostName = HostName;
      this.DomainName = DomainName;
      this.State = State;
      this.PrevState = PrevState;
      this.Timestamp = Timestamp;
      this.Endpoints = Endpoints;
      this.NativeBLEndpoints = NativeBLEndpoints;
      this.Certificate = Certificate;
      this.SharedDBRevision = SharedDBRevision;
      this.SystemIntegrity = SystemIntegrity;
    }
  }
}
