/*
 * A CORBA object interface, mapped to .NET through IIOP.NET attributes, for a remote manager that
 * starts, stops and restarts services and applications and reports their status. Services are
 * addressed by CosNaming name paths (NameComponent arrays), and batch operations take arrays of
 * those paths. Status results come back as ServiceStatus or SItemStatus records. Only Start and
 * Stop declare user exceptions: OperationFailed or InvalidName.
 */
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.InfraServer {

    /// <summary>
    /// The repository id must match the IDL id the server registers. Marking it a concrete
    /// interface makes a proxy for it forward each call over IIOP.
    /// </summary>
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/ExecutionManager:1.0")]
    [Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
    public interface ExecutionManager : Ch.Elca.Iiop.Idl.IIdlEntity {
        
        /// <summary>
        /// The single name is sent as an IDL sequence of CosNaming components, and the reply is one
        /// of the three ServiceStatus values.
        /// </summary>
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetStatus")]
        garvito.ru.InfraServer.ServiceStatus GetStatus([Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] omg.org.CosNaming.NameComponent[] theName);
        
        /// <summary>
        /// Each returned record carries an item name, an EStatus and two plain strings, marshaled
        /// in the order SItemStatus fixes.
        /// </summary>
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetStatuses")]
        [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)]
        garvito.ru.InfraServer.SItemStatus[] GetStatuses();
        
        /// <summary>
        /// These exception attributes let the client rebuild OperationFailed or InvalidName from a
        /// reply; withDependencies is passed to the server unchanged.
        /// </summary>
        [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.ExecutionManager_package.OperationFailed))]
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("Start")]
        [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.InvalidName))]
        void Start([Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] omg.org.CosNaming.NameComponent[] theName, bool withDependencies);
        
        /// <summary>
        /// The two sequence attributes describe the nested type: an outer sequence of names, each
        /// an inner sequence of NameComponent. Unlike Start, no user exceptions are declared.
        /// </summary>
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("StartServices")]
        void StartServices([Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(1)] omg.org.CosNaming.NameComponent[][] names);
        
        /// <summary>
        /// The C# method is named _Stop, but FromIdlName maps it to the IDL operation Stop, which
        /// is the name sent on the wire.
        /// </summary>
        [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.ExecutionManager_package.OperationFailed))]
        [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.InvalidName))]
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("Stop")]
        void _Stop([Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] omg.org.CosNaming.NameComponent[] theName, bool withDependants);
        
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("StopServices")]
        void StopServices([Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(1)] omg.org.CosNaming.NameComponent[][] names);
        
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("RestartService")]
        void RestartService([Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] omg.org.CosNaming.NameComponent[] theName);
        
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("RestartServices")]
        void RestartServices([Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(1)] omg.org.CosNaming.NameComponent[][] names);
        
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("RestartApplications")]
        void RestartApplications();
        
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("RestartLicensedApplications")]
        void RestartLicensedApplications();
        
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("StartApplications")]
        void StartApplications();
        
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("StopApplications")]
        void StopApplications();
        
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("LogRotate")]
        void LogRotate();
        
        /// <summary>
        /// Both arguments are separate CosNaming paths, each sent as its own sequence.
        /// </summary>
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("AddDependant")]
        void AddDependant([Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] omg.org.CosNaming.NameComponent[] theName, [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] omg.org.CosNaming.NameComponent[] theDependantName);
        
        /// <summary>
        /// WideChar(false) sends the id as an IDL string rather than a wstring, and StringValue
        /// maps it to a plain .NET string.
        /// </summary>
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("OnProcessStarted")]
        void OnProcessStarted([Ch.Elca.Iiop.Idl.WideCharAttribute(false)] [Ch.Elca.Iiop.Idl.StringValueAttribute()] string launcherId);
        
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("OnSchedulerFinished")]
        void OnSchedulerFinished([Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string hostProcessId);
    }
}
