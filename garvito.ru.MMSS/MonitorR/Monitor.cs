/*
 * Declares the remote CORBA interfaces of a monitor service as mapped by IIOP.NET. Monitor is the
 * root object: it hands out the Disconnected and Live groups, creates jitter and archive groups,
 * and reads or writes per-port settings by index. TransientGroup adds Destroy to Group, and
 * JitterGroup builds on it with AddByNsref. LiveGroup takes Group directly with the same
 * AddByNsref call. The attributes tie each member to its IDL name and list the IDL exceptions a
 * remote call may raise.
 */
namespace garvito.ru.MMSS.MonitorR
{
    using Ch.Elca.Iiop.Idl;
    
    
    /// <summary>
    /// The repository ID must match the IDL definition exactly, or IIOP.NET cannot marshal
    /// references of this type.
    /// </summary>
    [Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/MonitorR/Monitor:1.0")]
    public interface Monitor : Ch.Elca.Iiop.Idl.IIdlEntity
    {
        
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("Disconnected")]
        Group Disconnected
        {
            // The _get_ prefix is the IDL getter name for a read-only attribute, so no setter is
            // declared.
            [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("_get_Disconnected")]
            get;
        }
        
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("Live")]
        LiveGroup Live
        {
            [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("_get_Live")]
            get;
        }
        
        /// <summary>
        /// The remote side may reject the bound pair with XInvalidParams, which reaches the caller
        /// as an IDL exception.
        /// </summary>
        [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(XInvalidParams))]
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("CreateJitterGroup")]
        JitterGroup CreateJitterGroup(int msLowerBound, int msUpperBound);
        
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("CreateArchiveGroup")]
        ArchiveGroup CreateArchiveGroup(bool multithreaded);
        
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("PortsCount")]
        int PortsCount
        {
            [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("_get_PortsCount")]
            get;
        }
        
        /// <summary>
        /// Any of the three listed exceptions may come back from the remote call, so callers must
        /// be ready for each.
        /// </summary>
        [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(XInvalidParams))]
        [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(XUnsupportedParamsType))]
        [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(XOutOfRange))]
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("SetPortParams")]
        void SetPortParams(int portIndex, garvito.ru.MMSS.MonitorR.PortParams.Params @params, ENetworkTransport transport);
        
        [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(XOutOfRange))]
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetPortParams")]
        garvito.ru.MMSS.MonitorR.PortParams.Params GetPortParams(int portIndex);
        
        [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(XOutOfRange))]
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetFramerate")]
        float GetFramerate(int portIndex);
    }
    
    [Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/MonitorR/TransientGroup:1.0")]
    public interface TransientGroup : Group, Ch.Elca.Iiop.Idl.IIdlEntity
    {
        
        /// <summary>
        /// Only transient groups carry Destroy, so the Disconnected and Live groups got from
        /// Monitor offer no Destroy through these interfaces.
        /// </summary>
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("Destroy")]
        void Destroy();
    }
    
    [Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/MonitorR/JitterGroup:1.0")]
    public interface JitterGroup : TransientGroup, Ch.Elca.Iiop.Idl.IIdlEntity
    {
        
        [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(XOutOfRange))]
        [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(XConnectFailed))]
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("AddByNsref")]
        void AddByNsref([Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] ConnectByNsref[] cs, bool preroll);
    }
    
    [Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/MonitorR/LiveGroup:1.0")]
    public interface LiveGroup : Group, Ch.Elca.Iiop.Idl.IIdlEntity
    {
        
        /// <summary>
        /// This has the same signature as JitterGroup.AddByNsref, but LiveGroup is not a
        /// TransientGroup and so cannot be destroyed through these interfaces.
        /// </summary>
        [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(XConnectFailed))]
        [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(XOutOfRange))]
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("AddByNsref")]
        void AddByNsref([Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0)] ConnectByNsref[] cs, bool preroll);
    }
}
