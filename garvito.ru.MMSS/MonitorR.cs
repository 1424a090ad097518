/*
 * Defines the CORBA types that peers exchange over IIOP.NET: user exceptions without data, plain
 * structs for connection and port settings, a discriminated union that holds one kind of port
 * parameters, and the remote interfaces Group and ArchiveGroup. Each type carries a repository ID,
 * and each field carries an order number. The ORB matches types by repository ID and marshals
 * fields in numbered order, so both sides must agree on IDs, field order and field types. Params
 * keeps an initialized flag, a discriminator and one private field per branch. Its setters select
 * a branch, its getters refuse any other branch, and its serialization writes only the selected
 * branch.
 */
using System;
using Ch.Elca.Iiop.Idl;
using garvito.ru.MMSS;
using garvito.ru.MMSS.MonitorR;
using garvito.ru.MMSS.MonitorR.PortParams;
using omg.org.CORBA;

namespace garvito.ru.MMSS {
  namespace MonitorR {
    ///<remarks>
    ///MMSS::MonitorR::XOutOfRange -> XOutOfRange
    ///</remarks>
    [global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/MonitorR/XOutOfRange:1.0")]
    [global::System.Serializable()]
    [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    
    public class XOutOfRange : global::Ch.Elca.Iiop.AbstractUserException, global::Ch.Elca.Iiop.Idl.IIdlEntity {
      /// <summary>
      /// Adds nothing of its own to the serialization data. It only forwards to the base exception,
      /// so whatever state the base keeps is written unchanged.
      /// </summary>
      public override void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) {
        base.GetObjectData(info, context);
      }
      /// <summary>
      /// This is the deserialization constructor. .NET serialization calls it with the data
      /// GetObjectData wrote, and deserializing this exception fails without it.
      /// </summary>
      protected XOutOfRange(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
              base(info, context)  {
      }            
      /// <summary>
      /// The exception carries no members, so the receiver learns only which type was raised.
      /// AddByStorageEP, ResetPlayback and AddByObjref declare it through ThrowsIdlException.
      /// </summary>
      public XOutOfRange() {
      }
    }
    
    
    ///<remarks>
    ///MMSS::MonitorR::XConnectFailed -> XConnectFailed
    ///</remarks>
    [global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/MonitorR/XConnectFailed:1.0")]
    [global::System.Serializable()]
    [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    
    public class XConnectFailed : global::Ch.Elca.Iiop.AbstractUserException, global::Ch.Elca.Iiop.Idl.IIdlEntity {
      /// <summary>
      /// Same pattern as XOutOfRange: there are no fields, so the base call is the whole serialized
      /// state.
      /// </summary>
      public override void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) {
        base.GetObjectData(info, context);
      }
      /// <summary>
      /// Needed so .NET serialization can rebuild the exception from the data written by
      /// GetObjectData.
      /// </summary>
      protected XConnectFailed(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
              base(info, context)  {
      }            
      /// <summary>
      /// AddByObjref and AddByStorageEP declare this exception as a possible user exception.
      /// </summary>
      public XConnectFailed() {
      }
    }
    
    
    ///<remarks>
    ///MMSS::MonitorR::XUnsupportedParamsType -> XUnsupportedParamsType
    ///</remarks>
    [global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/MonitorR/XUnsupportedParamsType:1.0")]
    [global::System.Serializable()]
    [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    
    public class XUnsupportedParamsType : global::Ch.Elca.Iiop.AbstractUserException, global::Ch.Elca.Iiop.Idl.IIdlEntity {
      /// <summary>
      /// Forwards to the base only, because the type adds no members.
      /// </summary>
      public override void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) {
        base.GetObjectData(info, context);
      }
      /// <summary>
      /// The deserialization constructor, paired with GetObjectData.
      /// </summary>
      protected XUnsupportedParamsType(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
              base(info, context)  {
      }                  
      public XUnsupportedParamsType() {
      }
    }
    
    
    ///<remarks>
    ///MMSS::MonitorR::XInvalidParams -> XInvalidParams
    ///</remarks>
    [global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/MonitorR/XInvalidParams:1.0")]
    [global::System.Serializable()]
    [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    
    public class XInvalidParams : global::Ch.Elca.Iiop.AbstractUserException, global::Ch.Elca.Iiop.Idl.IIdlEntity {
      /// <summary>
      /// Like the other exceptions here, it has no members, so the exception type alone conveys the
      /// failure.
      /// </summary>
      public override void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) {
        base.GetObjectData(info, context);
      }
      /// <summary>
      /// The deserialization constructor, paired with GetObjectData.
      /// </summary>
      protected XInvalidParams(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
              base(info, context)  {
      }                        
      public XInvalidParams() {
      }
    }
    
    
    ///<remarks>
    ///MMSS::MonitorR::XInvalidTimestamp -> XInvalidTimestamp
    ///</remarks>
    [global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/MonitorR/XInvalidTimestamp:1.0")]
    [global::System.Serializable()]
    [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    
    public class XInvalidTimestamp : global::Ch.Elca.Iiop.AbstractUserException, global::Ch.Elca.Iiop.Idl.IIdlEntity {
      /// <summary>
      /// Only the base exception's state is written.
      /// </summary>
      public override void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) {
        base.GetObjectData(info, context);
      }
      protected XInvalidTimestamp(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
              base(info, context)  {
      }                              
      /// <summary>
      /// AddBreakpoint is the only operation here that declares it. That operation is also the only
      /// one that takes a timestamp string.
      /// </summary>
      public XInvalidTimestamp() {
      }
    }
    
    
    ///<remarks>
    ///MMSS::MonitorR::EndpointRef -> EndpointRef
    ///</remarks>
    [global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/MonitorR/EndpointRef:1.0")]
    [global::System.Serializable()]
    [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    [Ch.Elca.Iiop.Idl.IdlStruct()]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    
    public struct EndpointRef: global::Ch.Elca.Iiop.Idl.IIdlEntity {
      /// <summary>
      /// This is the first marshalled field. StringValue with WideChar(false) makes it a narrow IDL
      /// string, not a wide one. CORBA strings have no null value, so a null here cannot be
      /// represented on the wire.
      /// </summary>
      [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
      
      [global::Ch.Elca.Iiop.Idl.StringValue()]
      [global::Ch.Elca.Iiop.Idl.WideChar(false)]
      public System.String accessPoint;
      /// <summary>
      /// Order numbers 0 and 1 fix the marshalled sequence. Reordering the declarations leaves the
      /// wire format unchanged, but changing the numbers changes it.
      /// </summary>
      [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
      
      [global::Ch.Elca.Iiop.Idl.StringValue()]
      [global::Ch.Elca.Iiop.Idl.WideChar(false)]
      public System.String instanceId;
      
      /// <summary>
      /// Stores both strings as given, with no checks, so empty or null values reach marshalling
      /// unchanged.
      /// </summary>
      public EndpointRef(System.String accessPoint
                  , System.String instanceId) {
        this.accessPoint = accessPoint;
        this.instanceId = instanceId;
      }
    }
    
    
    ///<remarks>
    ///MMSS::MonitorR::ConnectByObjref -> ConnectByObjref
    ///</remarks>
    [global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/MonitorR/ConnectByObjref:1.0")]
    [global::System.Serializable()]
    [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    [Ch.Elca.Iiop.Idl.IdlStruct()]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    
    public struct ConnectByObjref: global::Ch.Elca.Iiop.Idl.IIdlEntity {
      /// <summary>
      /// This is the first field on the wire, an IDL long ahead of the nested endpoint.
      /// </summary>
      [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
      
      public int portIndex;
      /// <summary>
      /// The nested EndpointRef is marshalled inline in its own field order. The wire order of this
      /// struct is therefore int, string, string, int.
      /// </summary>
      [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
      
      public EndpointRef sourceEndpoint;
      /// <summary>
      /// Marshalled last, after both endpoint strings.
      /// </summary>
      [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
      
      public int cookie;
      
      /// <summary>
      /// Copies the three values without validation. The EndpointRef argument is a struct, so its
      /// value is copied in.
      /// </summary>
      public ConnectByObjref(int portIndex
                  , EndpointRef sourceEndpoint
                  , int cookie) {
        this.portIndex = portIndex;
        this.sourceEndpoint = sourceEndpoint;
        this.cookie = cookie;
      }
    }
    
    
    ///<remarks>
    ///MMSS::MonitorR::ConnectByStorageEP -> ConnectByStorageEP
    ///</remarks>
    [global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/MonitorR/ConnectByStorageEP:1.0")]
    [global::System.Serializable()]
    [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    [Ch.Elca.Iiop.Idl.IdlStruct()]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    
    public struct ConnectByStorageEP: global::Ch.Elca.Iiop.Idl.IIdlEntity {
      /// <summary>
      /// Has the same three fields in the same order as ConnectByObjref but a different repository
      /// ID, so the two are distinct IDL types. A ConnectByObjref value cannot be passed where this
      /// type is expected without copying its fields across.
      /// </summary>
      [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
      
      public int portIndex;
      /// <summary>
      /// The nested endpoint is marshalled inline, just as in ConnectByObjref.
      /// </summary>
      [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
      
      public EndpointRef sourceEndpoint;
      [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
      
      public int cookie;
      
      /// <summary>
      /// Copies the arguments as given; AddByStorageEP receives an array of these values.
      /// </summary>
      public ConnectByStorageEP(int portIndex
                  , EndpointRef sourceEndpoint
                  , int cookie) {
        this.portIndex = portIndex;
        this.sourceEndpoint = sourceEndpoint;
        this.cookie = cookie;
      }
    }
    
    
    ///<remarks>
    ///MMSS::MonitorR::ConnectByNsref -> ConnectByNsref
    ///</remarks>
    [global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/MonitorR/ConnectByNsref:1.0")]
    [global::System.Serializable()]
    [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    [Ch.Elca.Iiop.Idl.IdlStruct()]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    
    public struct ConnectByNsref: global::Ch.Elca.Iiop.Idl.IIdlEntity {
      /// <summary>
      /// Unlike the other two connect structs, this one has no cookie field. Its source is a single
      /// narrow string at order 1 instead of an EndpointRef.
      /// </summary>
      [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
      
      public int portIndex;
      [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
      
      [global::Ch.Elca.Iiop.Idl.StringValue()]
      [global::Ch.Elca.Iiop.Idl.WideChar(false)]
      public System.String sourceEndpoint;
      
      /// <summary>
      /// Stores the port index and the source string unchecked.
      /// </summary>
      public ConnectByNsref(int portIndex
                  , System.String sourceEndpoint) {
        this.portIndex = portIndex;
        this.sourceEndpoint = sourceEndpoint;
      }
    }
    
    ///<remarks>
    ///MMSS::MonitorR::PortEndpointSetting -> PortEndpointSetting
    ///</remarks>
    [global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/MonitorR/PortEndpointSetting:1.0")]
    [global::System.Serializable()]
    [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
    [Ch.Elca.Iiop.Idl.IdlStruct()]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    
    public struct PortEndpointSetting: global::Ch.Elca.Iiop.Idl.IIdlEntity {
      /// <summary>
      /// The port index comes first on the wire. ResetPlayback receives an array of these settings.
      /// </summary>
      [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
      
      public int portIndex;
      [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
      
      public int cookie;
      /// <summary>
      /// The start time travels as a narrow string, not a numeric type, so nothing on this side
      /// checks its form or range.
      /// </summary>
      [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
      
      [global::Ch.Elca.Iiop.Idl.StringValue()]
      [global::Ch.Elca.Iiop.Idl.WideChar(false)]
      public System.String startTime;
      /// <summary>
      /// Marshalled as an IDL enum value after the start time string.
      /// </summary>
      [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]
      
      public EStartPosition startPos;
      
      /// <summary>
      /// Stores all four values without checks.
      /// </summary>
      public PortEndpointSetting(int portIndex
                  , int cookie
                  , System.String startTime
                  , EStartPosition startPos) {
        this.portIndex = portIndex;
        this.cookie = cookie;
        this.startTime = startTime;
        this.startPos = startPos;
      }
    }
    
    
    namespace PortParams {
      ///<remarks>
      ///MMSS::MonitorR::PortParams::VideoDirectRendering -> VideoDirectRendering
      ///</remarks>
      [global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/MonitorR/PortParams/VideoDirectRendering:1.0")]
      [global::System.Serializable()]
      [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
      [Ch.Elca.Iiop.Idl.IdlStruct()]
      [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
      
      public struct VideoDirectRendering: global::Ch.Elca.Iiop.Idl.IIdlEntity {
        /// <summary>
        /// Each of the four fields is a 16-bit short, limited to -32768..32767. An int must be
        /// range-checked before casting, because an unchecked cast wraps around: 40000 becomes
        /// -25536.
        /// </summary>
        [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
        
        public short x;
        [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
        
        public short y;
        [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
        
        public short w;
        [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]
        
        public short h;
        
        /// <summary>
        /// Stores the four shorts unchanged and checks nothing about them.
        /// </summary>
        public VideoDirectRendering(short x
                  , short y
                  , short w
                  , short h) {
          this.x = x;
          this.y = y;
          this.w = w;
          this.h = h;
        }
      }
      
      
      ///<remarks>
      ///MMSS::MonitorR::PortParams::VideoRenderToTexture -> VideoRenderToTexture
      ///</remarks>
      [global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/MonitorR/PortParams/VideoRenderToTexture:1.0")]
      [global::System.Serializable()]
      [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
      [Ch.Elca.Iiop.Idl.IdlStruct()]
      [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
      
      public struct VideoRenderToTexture: global::Ch.Elca.Iiop.Idl.IIdlEntity {
        /// <summary>
        /// The width, height and texture fields are each marshalled as a 32-bit IDL long.
        /// </summary>
        [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
        
        public int width;
        [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
        
        public int height;
        /// <summary>
        /// Is a plain int on the wire, so nothing here ties it to a live resource.
        /// </summary>
        [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
        
        public int texture;
        /// <summary>
        /// Marshalled as an IDL boolean ahead of the stream field.
        /// </summary>
        [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]
        
        public bool allowScaling;
        // 044's TimeCompressorController: the stream rendered into the texture
        [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(4)]
        public EStream stream;
        
        /// <summary>
        /// The four-argument form sets stream to esMain, so a caller that names no stream still
        /// sends a defined value. A default VideoRenderToTexture also carries esMain, because
        /// esMain is the enum's first member and has value 0.
        /// </summary>
        public VideoRenderToTexture(int width
                  , int height
                  , int texture
                  , bool allowScaling) {
          this.width = width;
          this.height = height;
          this.texture = texture;
          this.allowScaling = allowScaling;
          this.stream = EStream.esMain;
        }

        /// <summary>
        /// Chains to the four-argument constructor, which first writes esMain; the passed stream
        /// then overwrites it. For example, passing esMain leaves the same result as the
        /// four-argument form.
        /// </summary>
        public VideoRenderToTexture(int width, int height, int texture, bool allowScaling, EStream stream)
          : this(width, height, texture, allowScaling) {
          this.stream = stream;
        }
      }

      /// <summary>
      /// An IDL enum is marshalled by its ordinal, so esMain goes out as 0. New members must be
      /// appended after existing ones so that both peers keep matching ordinals.
      /// </summary>
      [global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/MonitorR/PortParams/EStream:1.0")]
      [global::System.Serializable()]
      [global::Ch.Elca.Iiop.Idl.IdlEnum()]
      public enum EStream {
        /// <summary>
        /// This is the only member, so every stream field currently holds this value.
        /// </summary>
        esMain
      }
      
      
      ///<remarks>
      ///MMSS::MonitorR::PortParams::Audio -> Audio
      ///</remarks>
      [global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/MonitorR/PortParams/Audio:1.0")]
      [global::System.Serializable()]
      [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
      [Ch.Elca.Iiop.Idl.IdlStruct()]
      [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
      
      public struct Audio: global::Ch.Elca.Iiop.Idl.IIdlEntity {
        /// <summary>
        /// Two 16-bit fields with the same -32768..32767 limit as the rendering rectangle. Wider
        /// values wrap when cast.
        /// </summary>
        [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
        
        public short volume;
        [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
        
        public short balance;
        
        /// <summary>
        /// Stores volume and balance without clamping.
        /// </summary>
        public Audio(short volume
                  , short balance) {
          this.volume = volume;
          this.balance = balance;
        }
      }
      
      
      ///<remarks>
      ///MMSS::MonitorR::PortParams::AppData -> AppData
      ///</remarks>
      [global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/MonitorR/PortParams/AppData:1.0")]
      [global::System.Serializable()]
      [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
      [Ch.Elca.Iiop.Idl.IdlStruct()]
      [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
      
      public struct AppData: global::Ch.Elca.Iiop.Idl.IIdlEntity {
        /// <summary>
        /// Two IDL longs marshalled in declaration order, magic first.
        /// </summary>
        [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
        
        public int magic;
        [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
        
        public int mainPortIndex;
        
        /// <summary>
        /// Stores both ints; neither is checked here.
        /// </summary>
        public AppData(int magic
                  , int mainPortIndex) {
          this.magic = magic;
          this.mainPortIndex = mainPortIndex;
        }
      }
      
      
      ///<remarks>
      ///MMSS::MonitorR::PortParams::TextData -> TextData
      ///</remarks>
      [global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/MonitorR/PortParams/TextData:1.0")]
      [global::System.Serializable()]
      [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
      [Ch.Elca.Iiop.Idl.IdlStruct()]
      [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
      
      public struct TextData: global::Ch.Elca.Iiop.Idl.IIdlEntity {
        /// <summary>
        /// The only field. A negative length is not rejected on this side.
        /// </summary>
        [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
        
        public int length;
        
        /// <summary>
        /// Stores the length unchanged.
        /// </summary>
        public TextData(int length) {
          this.length = length;
        }
      }
      
      
      ///<remarks>
      ///MMSS::MonitorR::PortParams::CompositeVideoRenderToTexture -> CompositeVideoRenderToTexture
      ///</remarks>
      [global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/MonitorR/PortParams/CompositeVideoRenderToTexture:1.0")]
      [global::System.Serializable()]
      [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
      [Ch.Elca.Iiop.Idl.IdlStruct()]
      [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
      
      public struct CompositeVideoRenderToTexture: global::Ch.Elca.Iiop.Idl.IIdlEntity {
        /// <summary>
        /// Two narrow strings precede the nested texture settings, which include the stream field.
        /// The nested value therefore occupies five fields on the wire.
        /// </summary>
        [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
        
        [global::Ch.Elca.Iiop.Idl.StringValue()]
        [global::Ch.Elca.Iiop.Idl.WideChar(false)]
        public System.String videoStorageSourceIOR;
        [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
        
        [global::Ch.Elca.Iiop.Idl.StringValue()]
        [global::Ch.Elca.Iiop.Idl.WideChar(false)]
        public System.String videoStorageSourceAccessPoint;
        [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
        
        public VideoRenderToTexture vrt;
        
        /// <summary>
        /// VideoRenderToTexture is a struct, so assigning vrt copies it. Later changes to the
        /// caller's variable do not reach this value.
        /// </summary>
        public CompositeVideoRenderToTexture(System.String videoStorageSourceIOR
                  , System.String videoStorageSourceAccessPoint
                  , VideoRenderToTexture vrt) {
          this.videoStorageSourceIOR = videoStorageSourceIOR;
          this.videoStorageSourceAccessPoint = videoStorageSourceAccessPoint;
          this.vrt = vrt;
        }
      }
      
      ///<remarks>
      ///MMSS::MonitorR::PortParams::Params -> Params
      ///</remarks>
      [global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/MonitorR/PortParams/Params:1.0")]
      [global::System.Serializable()]
      [global::Ch.Elca.Iiop.Idl.IdlUnion()]
      [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
      public struct Params: Ch.Elca.Iiop.Idl.IIdlEntity, System.Runtime.Serialization.ISerializable {
        /// <summary>
        /// False in a default Params, so a fresh union reports IsInitalized false. Every getter
        /// throws BAD_OPERATION until a setter or SetDefault runs.
        /// </summary>
        private System.Boolean m_initalized;
        public System.Boolean IsInitalized { get { return m_initalized; } }
        /// <summary>
        /// Says which branch field holds the meaningful value. It means nothing while m_initalized
        /// is false.
        /// </summary>
        private EType m_discriminator;
        /// <summary>
        /// Public, static and writable. GetFieldForDiscriminator looks up every branch field
        /// through this type object.
        /// </summary>
        public static System.Type s_type = typeof(Params);
        public EType Discriminator {
          get {
            return m_discriminator;
          }
        }
        
        ///<value>Method is not intended for external use.</value>
        private static object[] GetCoveredDiscrValues() {
          // Lists the seven discriminator values that have a branch. When a branch is added, keep
          // this list in step with GetFieldForDiscriminator, SetDefault's check and both
          // serialization switches.
          return new object[] {
            EType.PORT_EMPTY,
            EType.PORT_VIDEO_DIRECT_RENDERING,
            EType.PORT_VIDEO_RENDER_TO_TEXTURE,
            EType.PORT_AUDIO,
            EType.PORT_APPDATA,
            EType.PORT_COMPOSITE,
            EType.PORT_TEXT
          };
        }
        
        /// <summary>
        /// Branch value for PORT_EMPTY, a plain boolean.
        /// </summary>
        private System.Boolean m_Empty;
        /// <summary>
        /// Method can be used, if the marked branch is currently selected (accoording the discriminator value).
        /// </summary>
        /// <exception cref="omg.org.CORBA.BAD_OPERATION">in case of, if the union hasn't been initialized at all or if the marked branch isn't selected (accoording the discriminator value).</exception>
        public System.Boolean GetEmpty() {
          
          // Both checks must pass. For example, after SetAudio the discriminator is PORT_AUDIO, so
          // this getter throws even if m_Empty still holds an earlier value.
          if (m_initalized != true) {
            throw new omg.org.CORBA.BAD_OPERATION(34, omg.org.CORBA.CompletionStatus.Completed_MayBe);
          }
          if (m_discriminator != EType.PORT_EMPTY) {
            throw new omg.org.CORBA.BAD_OPERATION(34, omg.org.CORBA.CompletionStatus.Completed_MayBe);
          }
          return m_Empty;
        }
        /// <remarks>Method is not intended for external use.</remarks>
        public void SetEmpty(System.Boolean val) {
          // Setting the flag, the value and the discriminator together switches branches. The
          // previous branch's field is not cleared, but it becomes unreachable through the getters
          // and GetObjectData skips it.
          m_initalized = true;
          m_Empty = val;
          m_discriminator = EType.PORT_EMPTY;
        }
        
        /// <summary>
        /// Branch field for PORT_VIDEO_DIRECT_RENDERING. GetFieldForDiscriminator finds it by the
        /// exact name m_Direct.
        /// </summary>
        private VideoDirectRendering m_Direct;
        /// <summary>
        /// Method can be used, if the marked branch is currently selected (accoording the discriminator value).
        /// </summary>
        /// <exception cref="omg.org.CORBA.BAD_OPERATION">in case of, if the union hasn't been initialized at all or if the marked branch isn't selected (accoording the discriminator value).</exception>
        public VideoDirectRendering GetDirect() {
          
          // An uninitialized union fails here before the discriminator is even compared.
          if (m_initalized != true) {
            throw new omg.org.CORBA.BAD_OPERATION(34, omg.org.CORBA.CompletionStatus.Completed_MayBe);
          }
          if (m_discriminator != EType.PORT_VIDEO_DIRECT_RENDERING) {
            throw new omg.org.CORBA.BAD_OPERATION(34, omg.org.CORBA.CompletionStatus.Completed_MayBe);
          }
          return m_Direct;
        }
        /// <remarks>Method is not intended for external use.</remarks>
        public void SetDirect(VideoDirectRendering val) {
          m_initalized = true;
          m_Direct = val;
          m_discriminator = EType.PORT_VIDEO_DIRECT_RENDERING;
        }
        
        /// <summary>
        /// Holds a struct by value. GetTexture returns a copy, so changing a field of the result
        /// does not alter the union; call SetTexture again to update it.
        /// </summary>
        private VideoRenderToTexture m_Texture;
        /// <summary>
        /// Method can be used, if the marked branch is currently selected (accoording the discriminator value).
        /// </summary>
        /// <exception cref="omg.org.CORBA.BAD_OPERATION">in case of, if the union hasn't been initialized at all or if the marked branch isn't selected (accoording the discriminator value).</exception>
        public VideoRenderToTexture GetTexture() {
          
          if (m_initalized != true) {
            throw new omg.org.CORBA.BAD_OPERATION(34, omg.org.CORBA.CompletionStatus.Completed_MayBe);
          }
          if (m_discriminator != EType.PORT_VIDEO_RENDER_TO_TEXTURE) {
            throw new omg.org.CORBA.BAD_OPERATION(34, omg.org.CORBA.CompletionStatus.Completed_MayBe);
          }
          return m_Texture;
        }
        /// <remarks>Method is not intended for external use.</remarks>
        public void SetTexture(VideoRenderToTexture val) {
          m_initalized = true;
          m_Texture = val;
          m_discriminator = EType.PORT_VIDEO_RENDER_TO_TEXTURE;
        }
        
        /// <summary>
        /// Branch field for PORT_AUDIO, stored by value.
        /// </summary>
        private Audio m_Audio;
        /// <summary>
        /// Method can be used, if the marked branch is currently selected (accoording the discriminator value).
        /// </summary>
        /// <exception cref="omg.org.CORBA.BAD_OPERATION">in case of, if the union hasn't been initialized at all or if the marked branch isn't selected (accoording the discriminator value).</exception>
        public Audio GetAudio() {
          
          if (m_initalized != true) {
            throw new omg.org.CORBA.BAD_OPERATION(34, omg.org.CORBA.CompletionStatus.Completed_MayBe);
          }
          if (m_discriminator != EType.PORT_AUDIO) {
            throw new omg.org.CORBA.BAD_OPERATION(34, omg.org.CORBA.CompletionStatus.Completed_MayBe);
          }
          return m_Audio;
        }
        /// <remarks>Method is not intended for external use.</remarks>
        public void SetAudio(Audio val) {
          m_initalized = true;
          m_Audio = val;
          m_discriminator = EType.PORT_AUDIO;
        }
        
        /// <summary>
        /// Branch field for PORT_APPDATA. Its name is matched by string in GetFieldForDiscriminator
        /// and used as a key in serialization.
        /// </summary>
        private AppData m_AppData;
        /// <summary>
        /// Method can be used, if the marked branch is currently selected (accoording the discriminator value).
        /// </summary>
        /// <exception cref="omg.org.CORBA.BAD_OPERATION">in case of, if the union hasn't been initialized at all or if the marked branch isn't selected (accoording the discriminator value).</exception>
        public AppData GetAppData() {
          
          if (m_initalized != true) {
            throw new omg.org.CORBA.BAD_OPERATION(34, omg.org.CORBA.CompletionStatus.Completed_MayBe);
          }
          if (m_discriminator != EType.PORT_APPDATA) {
            throw new omg.org.CORBA.BAD_OPERATION(34, omg.org.CORBA.CompletionStatus.Completed_MayBe);
          }
          return m_AppData;
        }
        /// <remarks>Method is not intended for external use.</remarks>
        public void SetAppData(AppData val) {
          m_initalized = true;
          m_AppData = val;
          m_discriminator = EType.PORT_APPDATA;
        }
        
        /// <summary>
        /// Holds the composite struct by value, nested texture settings included; GetComposite
        /// returns a copy.
        /// </summary>
        private CompositeVideoRenderToTexture m_Composite;
        /// <summary>
        /// Method can be used, if the marked branch is currently selected (accoording the discriminator value).
        /// </summary>
        /// <exception cref="omg.org.CORBA.BAD_OPERATION">in case of, if the union hasn't been initialized at all or if the marked branch isn't selected (accoording the discriminator value).</exception>
        public CompositeVideoRenderToTexture GetComposite() {
          
          if (m_initalized != true) {
            throw new omg.org.CORBA.BAD_OPERATION(34, omg.org.CORBA.CompletionStatus.Completed_MayBe);
          }
          if (m_discriminator != EType.PORT_COMPOSITE) {
            throw new omg.org.CORBA.BAD_OPERATION(34, omg.org.CORBA.CompletionStatus.Completed_MayBe);
          }
          return m_Composite;
        }
        /// <remarks>Method is not intended for external use.</remarks>
        public void SetComposite(CompositeVideoRenderToTexture val) {
          m_initalized = true;
          m_Composite = val;
          m_discriminator = EType.PORT_COMPOSITE;
        }
        
        /// <summary>
        /// The label is PORT_TEXT but the field name is m_TextData. Reflection and serialization
        /// both use the field name, not the label.
        /// </summary>
        private TextData m_TextData;
        /// <summary>
        /// Method can be used, if the marked branch is currently selected (accoording the discriminator value).
        /// </summary>
        /// <exception cref="omg.org.CORBA.BAD_OPERATION">in case of, if the union hasn't been initialized at all or if the marked branch isn't selected (accoording the discriminator value).</exception>
        public TextData GetTextData() {
          
          if (m_initalized != true) {
            throw new omg.org.CORBA.BAD_OPERATION(34, omg.org.CORBA.CompletionStatus.Completed_MayBe);
          }
          if (m_discriminator != EType.PORT_TEXT) {
            throw new omg.org.CORBA.BAD_OPERATION(34, omg.org.CORBA.CompletionStatus.Completed_MayBe);
          }
          return m_TextData;
        }
        /// <remarks>Method is not intended for external use.</remarks>
        public void SetTextData(TextData val) {
          m_initalized = true;
          m_TextData = val;
          m_discriminator = EType.PORT_TEXT;
        }
        
        /// <remarks>Method is not intended for external use.</remarks>
        public void SetDefault(EType discrVal) {
          // Accepts only a discriminator outside the seven covered values, that is, one with no
          // branch. Passing any covered value, such as PORT_AUDIO, ends in BAD_PARAM. The leading
          // false only starts the chain of ORs and changes no result.
          m_initalized = true;
          m_discriminator = discrVal;
          if (false
                    || m_discriminator == EType.PORT_EMPTY
                    || m_discriminator == EType.PORT_VIDEO_DIRECT_RENDERING
                    || m_discriminator == EType.PORT_VIDEO_RENDER_TO_TEXTURE
                    || m_discriminator == EType.PORT_AUDIO
                    || m_discriminator == EType.PORT_APPDATA
                    || m_discriminator == EType.PORT_COMPOSITE
                    || m_discriminator == EType.PORT_TEXT
             ) {
            throw new omg.org.CORBA.BAD_PARAM(34, omg.org.CORBA.CompletionStatus.Completed_MayBe);
          }
        }
        
        /// <remarks>Method is not intended for external use.</remarks>
        ///<value>Method is not intended for external use.</value>
        private static System.Reflection.FieldInfo GetFieldForDiscriminator(EType discrVal) {
          // Finds the private branch field by its exact name through reflection. Renaming an m_
          // branch field without updating its string here makes the lookup return null.
          switch (discrVal) {
            case EType.PORT_EMPTY:
              return s_type.GetField("m_Empty", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            case EType.PORT_VIDEO_DIRECT_RENDERING:
              return s_type.GetField("m_Direct", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            case EType.PORT_VIDEO_RENDER_TO_TEXTURE:
              return s_type.GetField("m_Texture", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            case EType.PORT_AUDIO:
              return s_type.GetField("m_Audio", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            case EType.PORT_APPDATA:
              return s_type.GetField("m_AppData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            case EType.PORT_COMPOSITE:
              return s_type.GetField("m_Composite", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            case EType.PORT_TEXT:
              return s_type.GetField("m_TextData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            default:
              // Discriminator values without a branch get null. GetDefaultField also returns null,
              // because the union has no default branch.
              return null;
          }
        }
        
        /// <remarks>Method is not intended for external use.</remarks>
        ///<value>Method is not intended for external use.</value>
        private static System.Reflection.FieldInfo GetDefaultField() {
          // Null because no default branch is declared. Any discriminator outside the covered set
          // maps to no field at all.
          return null;
        }
      
      //
      //serialization support
      //
        
        /// <remarks>Method is not intended for external use.</remarks>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
          // The flag is always written first. Each key equals a field name and must match the key
          // read by the private constructor.
          info.AddValue("m_initalized", m_initalized, typeof(System.Boolean));
          // An uninitialized union serializes only the flag.
          if (m_initalized) {
            info.AddValue("m_discriminator", m_discriminator, typeof(EType));
            // Writes the discriminator, then only the selected branch. For example, after SetAudio
            // the data holds m_initalized, m_discriminator and m_Audio.
            switch(m_discriminator) {
              case EType.PORT_EMPTY:
                info.AddValue("m_Empty", m_Empty, typeof(System.Boolean));
                break;
              case EType.PORT_VIDEO_DIRECT_RENDERING:
                info.AddValue("m_Direct", m_Direct, typeof(VideoDirectRendering));
                break;
              case EType.PORT_VIDEO_RENDER_TO_TEXTURE:
                info.AddValue("m_Texture", m_Texture, typeof(VideoRenderToTexture));
                break;
              case EType.PORT_AUDIO:
                info.AddValue("m_Audio", m_Audio, typeof(Audio));
                break;
              case EType.PORT_APPDATA:
                info.AddValue("m_AppData", m_AppData, typeof(AppData));
                break;
              case EType.PORT_COMPOSITE:
                info.AddValue("m_Composite", m_Composite, typeof(CompositeVideoRenderToTexture));
                break;
              case EType.PORT_TEXT:
                info.AddValue("m_TextData", m_TextData, typeof(TextData));
                break;
              // A discriminator without a branch, which SetDefault allows, writes only the flag
              // and the discriminator.
              default:
                break;
            }
          }
        }
        /// <remarks>Method is not intended for external use.</remarks>
        private Params(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
          // Mirrors GetObjectData: it reads the flag, then, if set, the discriminator and the one
          // branch key. Branch fields it does not read keep their default values.
          m_initalized = (System.Boolean)info.GetValue("m_initalized", typeof(System.Boolean));
          if (m_initalized) {
            m_discriminator = (EType)info.GetValue("m_discriminator", typeof(EType));
            // Reads only the key of the recorded branch, so data for the other branches is never
            // requested.
            switch(m_discriminator) {
              case EType.PORT_EMPTY:
                m_Empty = (System.Boolean)info.GetValue("m_Empty", typeof(System.Boolean));
                break;
              case EType.PORT_VIDEO_DIRECT_RENDERING:
                m_Direct = (VideoDirectRendering)info.GetValue("m_Direct", typeof(VideoDirectRendering));
                break;
              case EType.PORT_VIDEO_RENDER_TO_TEXTURE:
                m_Texture = (VideoRenderToTexture)info.GetValue("m_Texture", typeof(VideoRenderToTexture));
                break;
              case EType.PORT_AUDIO:
                m_Audio = (Audio)info.GetValue("m_Audio", typeof(Audio));
                break;
              case EType.PORT_APPDATA:
                m_AppData = (AppData)info.GetValue("m_AppData", typeof(AppData));
                break;
              case EType.PORT_COMPOSITE:
                m_Composite = (CompositeVideoRenderToTexture)info.GetValue("m_Composite", typeof(CompositeVideoRenderToTexture));
                break;
              case EType.PORT_TEXT:
                m_TextData = (TextData)info.GetValue("m_TextData", typeof(TextData));
                break;
              // A discriminator without a branch restores only the flag and the discriminator,
              // matching what GetObjectData wrote.
              default:
                break;
            }
          }
        }
      }
    }
    
    /// <remarks>
    /// Interface-name in CORBA-IDL: MMSS/MonitorR/ArchiveGroup
    /// </remarks>
    [global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/MonitorR/ArchiveGroup:1.0")]
    [global::Ch.Elca.Iiop.Idl.InterfaceType(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
    public interface ArchiveGroup : TransientGroup, Ch.Elca.Iiop.Idl.IIdlEntity {
      
      /// <summary>
      /// Takes an array marshalled as an IDL sequence. It may raise the two declared user
      /// exceptions; other failures arrive as CORBA system exceptions.
      /// </summary>
      [global::Ch.Elca.Iiop.Idl.FromIdlName("AddByStorageEP")]
      [global::Ch.Elca.Iiop.Idl.ThrowsIdlException(typeof(XOutOfRange))]
      [global::Ch.Elca.Iiop.Idl.ThrowsIdlException(typeof(XConnectFailed))]
      void AddByStorageEP([global::Ch.Elca.Iiop.Idl.IdlSequence(0)] ConnectByStorageEP[] cs);
      /// <summary>
      /// A boolean query with no arguments and no declared user exceptions.
      /// </summary>
      [global::Ch.Elca.Iiop.Idl.FromIdlName("IsReverse")]
       bool IsReverse();
      /// <summary>
      /// Both arguments are 16-bit shorts. No user exception is declared, so a rejection can only
      /// surface as a system exception.
      /// </summary>
      [global::Ch.Elca.Iiop.Idl.FromIdlName("SetPlaybackSpeed")]
      void SetPlaybackSpeed(short speedMul, short speedDiv);
      /// <summary>
      /// The timestamp is sent as a narrow string, and XInvalidTimestamp is the only declared user
      /// exception. The call returns an int.
      /// </summary>
      [global::Ch.Elca.Iiop.Idl.FromIdlName("AddBreakpoint")]
      [global::Ch.Elca.Iiop.Idl.ThrowsIdlException(typeof(XInvalidTimestamp))]
      int AddBreakpoint([global::Ch.Elca.Iiop.Idl.WideChar(false), global::Ch.Elca.Iiop.Idl.StringValue()] string timestamp, GroupEventHandler handlerBreakpoint);
      /// <summary>
      /// Takes an int and declares no user exceptions, so an unknown value cannot be reported
      /// through a declared exception.
      /// </summary>
      [global::Ch.Elca.Iiop.Idl.FromIdlName("RemoveBreakpoint")]
      void RemoveBreakpoint(int nBPid);
      /// <summary>
      /// Takes no arguments, returns nothing and declares no user exceptions.
      /// </summary>
      [global::Ch.Elca.Iiop.Idl.FromIdlName("Advance")]
      void Advance();
      /// <summary>
      /// Takes an int mode and a sequence of PortEndpointSetting; XOutOfRange is the only declared
      /// user exception.
      /// </summary>
      [global::Ch.Elca.Iiop.Idl.FromIdlName("ResetPlayback")]
      [global::Ch.Elca.Iiop.Idl.ThrowsIdlException(typeof(XOutOfRange))]
      void ResetPlayback(int mode, [global::Ch.Elca.Iiop.Idl.IdlSequence(0)] PortEndpointSetting[] settings);
    }
    
    /// <remarks>
    /// Interface-name in CORBA-IDL: MMSS/MonitorR/Group
    /// </remarks>
    [global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/MonitorR/Group:1.0")]
    [global::Ch.Elca.Iiop.Idl.InterfaceType(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
    public interface Group : Ch.Elca.Iiop.Idl.IIdlEntity {
      /// <summary>
      /// A read-only IDL attribute. Its getter maps to the operation name _get_Parent, the CORBA
      /// convention for attribute reads, so each access is a remote call.
      /// </summary>
      [global::Ch.Elca.Iiop.Idl.FromIdlName("Parent")]
      Monitor Parent {
        [Ch.Elca.Iiop.Idl.FromIdlName("_get_Parent")]
        get;
      }
      /// <summary>
      /// Takes a sequence of ConnectByObjref entries and declares the same two user exceptions as
      /// AddByStorageEP.
      /// </summary>
      [global::Ch.Elca.Iiop.Idl.FromIdlName("AddByObjref")]
      [global::Ch.Elca.Iiop.Idl.ThrowsIdlException(typeof(XOutOfRange))]
      [global::Ch.Elca.Iiop.Idl.ThrowsIdlException(typeof(XConnectFailed))]
      void AddByObjref([global::Ch.Elca.Iiop.Idl.IdlSequence(0)] ConnectByObjref[] cs);
      // 044 (main.cs) disconnects a port from its group.
      [global::Ch.Elca.Iiop.Idl.FromIdlName("RemovePort")]
      void RemovePort(int portIndex);
    }
  }
}
