/*
 * Declares the IIOP.NET mapping of a remote file-system IDL module: four CORBA user exceptions, a
 * permission enum, and three object interfaces that clients call through remote references.
 * FileSystemObject carries the naming, path, parent, permission and removal operations that File
 * and Folder both inherit. Folder hands out further File and Folder references, so a client can
 * start from one folder and navigate with getFolder, getFile, getSubfolders or getFiles. The
 * ThrowsIdlException attributes on each operation list the user exceptions that may come back, and
 * the repository IDs tie every type to its IDL counterpart on the wire.
 */
namespace garvito.ru.InfraServer {

  using System;

  /// <summary>
  /// A CORBA user exception with no fields of its own, so a raised instance carries only its type
  /// identity and whatever the base exception serializes. The repository ID string must match the
  /// peer's IDL, or an incoming exception cannot be matched to this class.
  /// </summary>
  [Serializable()]
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/InfraServer/PermissionError:1.0")]
  public class PermissionError : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
    /// <summary>
    /// Adds nothing beyond the base data, so .NET serialization stays symmetric with the protected
    /// constructor below, which reads the same data back through the base.
    /// </summary>
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
      base.GetObjectData(info, context);
    }
    // constructor for deserialization
    protected PermissionError(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
    }
    // default constructor
    public PermissionError() {
    }
  }

  /// <summary>
  /// Same shape as PermissionError. Declared by createFolder, createFile, getFolder and getFile,
  /// the Folder operations that take a name or a relative path.
  /// </summary>
  [Serializable()]
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/InfraServer/BadName:1.0")]
  public class BadName : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
      base.GetObjectData(info, context);
    }
    // constructor for deserialization
    protected BadName(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
    }
    // default constructor
    public BadName() {
    }
  }

  /// <summary>
  /// Declared by setName, createFolder and createFile.
  /// </summary>
  [Serializable()]
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/InfraServer/AlreadyExists:1.0")]
  public class AlreadyExists : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
      base.GetObjectData(info, context);
    }
    // constructor for deserialization
    protected AlreadyExists(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
    }
    // default constructor
    public AlreadyExists() {
    }
  }

  /// <summary>
  /// Declared only by File.EraseHeadFirstBlock and File.Resize.
  /// </summary>
  [Serializable()]
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/InfraServer/OutOfSpace:1.0")]
  public class OutOfSpace : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
      base.GetObjectData(info, context);
    }
    // constructor for deserialization
    protected OutOfSpace(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
    }
    // default constructor
    public OutOfSpace() {
    }
  }

  /// <summary>
  /// The values combine like bit flags: FSP_Both is 3, which is Read 1 plus Write 2, so (p &amp;
  /// FSP_Write) != 0 holds for both FSP_Write and FSP_Both.
  /// </summary>
  [Serializable()]
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/InfraServer/FSPermissions:1.0")]
  [Ch.Elca.Iiop.Idl.IdlEnumAttribute()]
  public enum FSPermissions : int {
    FSP_None = 0,
    FSP_Read = 1,
    FSP_Write = 2,
    FSP_Both = 3,
    // The names 044 Impl maps to its own FSPermissions.
    fsPermissions_None = FSP_None,
    fsPermissions_R = FSP_Read,
    fsPermissions_W = FSP_Write,
    fsPermissions_RW = FSP_Both
  }

  /// <summary>
  /// Adds content and size operations to those inherited from FileSystemObject, so a File reference
  /// can be passed anywhere a FileSystemObject is expected.
  /// </summary>
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/InfraServer/File:1.0")]
  [Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
  public interface File : Ch.Elca.Iiop.Idl.IIdlEntity, garvito.ru.InfraServer.FileSystemObject {

    /// <summary>
    /// May raise PermissionError or OutOfSpace; only Resize declares the same pair.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.PermissionError))]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.OutOfSpace))]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("EraseHeadFirstBlock")]
    void EraseHeadFirstBlock();

    /// <summary>
    /// Returns a BlobIterator instead of an array of bytes and may raise PermissionError.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("readData")]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.PermissionError))]
    garvito.ru.InfraServer.BlobIterator readData();

    /// <summary>
    /// The size is a 64-bit value (IDL long long), so sizes above the 32-bit range fit.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.PermissionError))]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("getSize")]
    long getSize();

    // 044 Impl: a raw partition is its own owner.
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("isRawPartition")]
    bool isRawPartition();

    /// <summary>
    /// Takes the new size as a 64-bit value and may raise PermissionError or OutOfSpace.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("Resize")]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.PermissionError))]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.OutOfSpace))]
    void Resize(long size);
  }

  /// <summary>
  /// Base interface of both File and Folder, so every reference a Folder returns supports these
  /// calls.
  /// </summary>
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/InfraServer/FileSystemObject:1.0")]
  [Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
  public interface FileSystemObject : Ch.Elca.Iiop.Idl.IIdlEntity {

    /// <summary>
    /// WideChar(true) together with StringValue maps the result to an IDL wstring. The same pair
    /// marks every string parameter and result in this file.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("getName")]
    [return: Ch.Elca.Iiop.Idl.WideCharAttribute(true)]
    [return: Ch.Elca.Iiop.Idl.StringValueAttribute()]
    string getName();

    /// <summary>
    /// Returns a reference typed as the base interface, so a caller holding a File or a Folder gets
    /// back a FileSystemObject. May raise PermissionError or AlreadyExists.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("setName")]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.PermissionError))]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.AlreadyExists))]
    garvito.ru.InfraServer.FileSystemObject setName([Ch.Elca.Iiop.Idl.WideCharAttribute(true)][Ch.Elca.Iiop.Idl.StringValueAttribute()] string name);

    [return: Ch.Elca.Iiop.Idl.WideCharAttribute(true)]
    [return: Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("getPath")]
    string getPath();

    /// <summary>
    /// Returns the containing Folder. Together with getFolder and getSubfolders, this lets a client
    /// walk the tree both up and down.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("getParent")]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.PermissionError))]
    garvito.ru.InfraServer.Folder getParent();

    /// <summary>
    /// Declares no exceptions. The result is one of the four FSPermissions values.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("getPermissions")]
    garvito.ru.InfraServer.FSPermissions getPermissions();

    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("Remove")]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.PermissionError))]
    void Remove();
    // 044 Impl: whether a path lies where this object lies.
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("isSameLocation")]
    bool isSameLocation([Ch.Elca.Iiop.Idl.WideCharAttribute(true)][Ch.Elca.Iiop.Idl.StringValueAttribute()] string path);
  }

  /// <summary>
  /// Adds navigation, creation and space queries to FileSystemObject. Each File or Folder it
  /// returns is itself a remote reference that can be queried further.
  /// </summary>
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/InfraServer/Folder:1.0")]
  [Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
  public interface Folder : Ch.Elca.Iiop.Idl.IIdlEntity, garvito.ru.InfraServer.FileSystemObject {

    /// <summary>
    /// IdlSequence with bound 0 marks an unbounded IDL sequence, so the array may have any length,
    /// including zero.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("getSubfolders")]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.PermissionError))]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute((Int64)0)]
    garvito.ru.InfraServer.Folder[] getSubfolders();

    /// <summary>
    /// Same sequence mapping as getSubfolders, but it returns File references.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("getFiles")]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.PermissionError))]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute((Int64)0)]
    garvito.ru.InfraServer.File[] getFiles();

    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("createFolder")]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.PermissionError))]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.BadName))]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.AlreadyExists))]
    garvito.ru.InfraServer.Folder createFolder([Ch.Elca.Iiop.Idl.StringValueAttribute()][Ch.Elca.Iiop.Idl.WideCharAttribute(true)] string name);

    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("createFile")]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.PermissionError))]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.BadName))]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.AlreadyExists))]
    garvito.ru.InfraServer.File createFile([Ch.Elca.Iiop.Idl.StringValueAttribute()][Ch.Elca.Iiop.Idl.WideCharAttribute(true)] string name);

    /// <summary>
    /// Takes a path relative to this folder, unlike createFolder and createFile, which take a name.
    /// It may raise BadName but does not declare AlreadyExists.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("getFolder")]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.PermissionError))]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.BadName))]
    garvito.ru.InfraServer.Folder getFolder([Ch.Elca.Iiop.Idl.WideCharAttribute(true)][Ch.Elca.Iiop.Idl.StringValueAttribute()] string relativePath);

    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("getFile")]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.PermissionError))]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.BadName))]
    garvito.ru.InfraServer.File getFile([Ch.Elca.Iiop.Idl.WideCharAttribute(true)][Ch.Elca.Iiop.Idl.StringValueAttribute()] string relativePath);

    /// <summary>
    /// Free and total space are both 64-bit values, and both may raise PermissionError.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("getFreeSpace")]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.PermissionError))]
    long getFreeSpace();

    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("getTotalSpace")]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.PermissionError))]
    long getTotalSpace();

    // 044 Impl walks up to the nearest mount point.
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("isMountPoint")]
    bool isMountPoint();

    /// <summary>
    /// Declares no exceptions. It pairs with getRawContent below, which may raise PermissionError
    /// and returns the content as a File reference.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("hasRawContent")]
    bool hasRawContent();

    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.PermissionError))]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("getRawContent")]
    garvito.ru.InfraServer.File getRawContent();
  }
}
