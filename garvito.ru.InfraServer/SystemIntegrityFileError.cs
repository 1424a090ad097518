/*
 * Pairs a file name with an ESystemIntegrityFileError value, marshalled name first. It is the
 * element type of SystemIntegrityManifestStatus.FileErrors, where each entry names one file.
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
  [RepositoryID("IDL:garvito.ru/InfraServer/SystemIntegrityFileError:1.0")]
  public struct SystemIntegrityFileError : IIdlEntity
  {
    [ExplicitSerializationOrderNr(0)]
    [WideChar(false)]
    [StringValue]
    public string FileName;
    [ExplicitSerializationOrderNr(1)]
    public ESystemIntegrityFileError _Error;

    public SystemIntegrityFileError(string FileName, ESystemIntegrityFileError _Error)
    {
      this.FileName = FileName;
      this._Error = _Error;
    }
  }
}
