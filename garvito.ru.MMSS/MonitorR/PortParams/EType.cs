/*
 * Declares the port kinds as an IIOP.NET-mapped IDL enumeration, so values of this type can travel
 * in remote calls.
 */
namespace garvito.ru.MMSS.MonitorR.PortParams
{
    using System;
    using Ch.Elca.Iiop.Idl;
    
    
    /// <summary>
    /// The repository ID names this type's IDL declaration, which the remote side must recognise
    /// for values to marshal.
    /// </summary>
    [Ch.Elca.Iiop.Idl.IdlEnumAttribute()]
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/MonitorR/PortParams/EType:1.0")]
    [System.SerializableAttribute()]
    public enum EType
    {
        
        /// <summary>
        /// Zero is the enum's default, so an unset EType reads as an empty port.
        /// </summary>
        PORT_EMPTY = 0,
        
        // The name 044 SourceToMonitorBinding uses.
        empty = PORT_EMPTY,
        
        PORT_VIDEO_DIRECT_RENDERING = 1,
        
        PORT_VIDEO_RENDER_TO_TEXTURE = 2,
        
        PORT_AUDIO = 3,
        
        PORT_APPDATA = 4,
        
        PORT_COMPOSITE = 5,
        
        PORT_TEXT = 6,
    }
}
