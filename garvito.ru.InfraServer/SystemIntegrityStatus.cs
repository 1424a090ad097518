/*
 * The top level of the integrity report: an overall ESystemIntegrityState followed by an unbounded
 * sequence of SystemIntegrityManifestStatus, one entry per component. The overall State is stored
 * as given and is not derived from the manifest entries.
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
  [RepositoryID("IDL:garvito.ru/InfraServer/SystemIntegrityStatus:1.0")]
  public struct SystemIntegrityStatus : IIdlEntity
  {
    [ExplicitSerializationOrderNr(0)]
    public ESystemIntegrityState State;
    [ExplicitSerializationOrderNr(1)]
    [IdlSequence(0L)]
    public SystemIntegrityManifestStatus[] Manifests;

    public SystemIntegrityStatus(ESystemIntegrityState State, SystemIntegrityManifestStatus[] Manifests)
    {
      this.State = State;
      this.Manifests = Manifests;
    }
  }
}
