/*
 * An event struct whose only wire content is a single EPartUpdated value, which gives that value
 * its own repository ID.
 */
using Ch.Elca.Iiop.Idl;
using System;
using System.Runtime.InteropServices;

namespace garvito.ru.InfraServer
{
  [IdlStruct]
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [RepositoryID("IDL:garvito.ru/InfraServer/UpdateBackupEvent:1.0")]
  public struct UpdateBackupEvent : IIdlEntity
  {
    [ExplicitSerializationOrderNr(0)]
    public EPartUpdated PartUpdated;

    public UpdateBackupEvent(EPartUpdated PartUpdated)
    {
      this.PartUpdated = PartUpdated;
    }
  }
}
