/*
 * A domain ticket sent as one flat IDL struct of narrow strings plus an ETicketType value. Fields
 * go on the wire by order number, not by declaration or memory order. Inserting or renumbering a
 * field therefore breaks compatibility with any peer built from the same IDL.
 */
using Ch.Elca.Iiop.Idl;
using System;
using System.Runtime.InteropServices;

namespace garvito.ru.InfraServer
{
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStruct]
  [ExplicitSerializationOrdered]
  [RepositoryID("IDL:garvito.ru/InfraServer/Ticket:1.0")]
  public struct Ticket : IIdlEntity
  {
    [WideChar(false)]
    [StringValue]
    [ExplicitSerializationOrderNr(0)]
    public string Domain;
    [StringValue]
    [ExplicitSerializationOrderNr(1)]
    [WideChar(false)]
    public string Node;
    [ExplicitSerializationOrderNr(2)]
    [WideChar(false)]
    [StringValue]
    public string Endpoints;
    [ExplicitSerializationOrderNr(3)]
    public ETicketType Type;
    [ExplicitSerializationOrderNr(4)]
    [WideChar(false)]
    [StringValue]
    public string Timestamp;
    [WideChar(false)]
    [ExplicitSerializationOrderNr(5)]
    [StringValue]
    public string Certificate;

    public Ticket(string Domain, string Node, string Endpoints, ETicketType Type, string Timestamp, string Certificate)
    {
      this.Domain = Domain;
      this.Node = Node;
      this.Endpoints = Endpoints;
      this.Type = Type;
      this.Timestamp = Timestamp;
      this.Certificate = Certificate;
    }
  }
}
