/*
 * The integrity result for one named component. It sits inside SystemIntegrityStatus.Manifests and
 * itself holds SystemIntegrityFileError entries. FilesChecked and FileErrors are independent:
 * nothing keeps the error count at or below the number of files checked, and nothing ties
 * ManifestState to whether FileErrors is empty.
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
  [RepositoryID("IDL:garvito.ru/InfraServer/SystemIntegrityManifestStatus:1.0")]
  public struct SystemIntegrityManifestStatus : IIdlEntity
  {
    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(false)]
    public string ComponentName;
    [ExplicitSerializationOrderNr(1)]
    public ESystemIntegrityManifestState ManifestState;
    [ExplicitSerializationOrderNr(2)]
    [IdlSequence(0L)]
    public SystemIntegrityFileError[] FileErrors;
    /// <summary>
    /// Maps to IDL long, a signed 32-bit count.
    /// </summary>
    [ExplicitSerializationOrderNr(3)]
    public int FilesChecked;

    public SystemIntegrityManifestStatus(string ComponentName, ESystemIntegrityManifestState ManifestState, SystemIntegrityFileError[] FileErrors, int FilesChecked)
    {
      this.ComponentName = ComponentName;
      this.ManifestState = ManifestState;
      this.FileErrors = FileErrors;
      this.FilesChecked = FilesChecked;
    }
  }
}
