/*
 * Declares the .NET side of a CORBA export-session module for the IIOP.NET library: user
 * exceptions, enums, two structs and the abstract Session interface, each tagged with the IDL
 * repository ID it matches on the wire. A caller builds MMContext values from MMSource entries and
 * settings, passes them to Session.Start, then reads State, Progress and the result arrays, and
 * calls Stop or Destroy. Enums travel as ordinals, so members added here go at the end and other
 * names are aliases that reuse existing values. Struct fields travel in the order set by their
 * ExplicitSerializationOrderNr numbers, not by their order in source.
 */
namespace garvito
{
    namespace ru
    {
        namespace MMSS
        {
            namespace Export
            {
                namespace Session_package
                {
                    #region Exceptions
                    /// <summary>
                    /// Carries no data fields, so on the wire only the repository ID tells it apart
                    /// from XNotStarted and XBadSources; changing that string stops the remote
                    /// exception from mapping to this type.
                    /// </summary>
                    [global::System.Serializable, global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/Export/Session/XAlreadyStarted:1.0"), global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered]
                    public class XAlreadyStarted : global::Ch.Elca.Iiop.AbstractUserException, global::Ch.Elca.Iiop.Idl.IIdlEntity
                    {
                        #region Constructors
                        /// <summary>
                        /// Lets .NET serialization rebuild the exception, as the Serializable
                        /// attribute requires; it only hands the stored data to the base class.
                        /// </summary>
                        protected XAlreadyStarted(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
                        public XAlreadyStarted() : base() { }
                        #endregion
                        #region Methods
                        /// <summary>
                        /// Adds nothing of its own because the exception has no fields beyond those
                        /// the base class already writes.
                        /// </summary>
                        public override void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) { base.GetObjectData(info, context); }
                        #endregion
                    }
                    /// <summary>
                    /// Declared on the Session interface as the exception Stop may raise; it has
                    /// the same empty, ID-only shape as XAlreadyStarted.
                    /// </summary>
                    [global::System.Serializable, global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/Export/Session/XNotStarted:1.0"), global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered]
                    public class XNotStarted : global::Ch.Elca.Iiop.AbstractUserException, global::Ch.Elca.Iiop.Idl.IIdlEntity
                    {
                        #region Constructors
                        protected XNotStarted(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
                        public XNotStarted() : base() { }
                        #endregion
                        #region Methods
                        public override void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) { base.GetObjectData(info, context); }
                        #endregion
                    }
                    /// <summary>
                    /// Declared on Start together with XAlreadyStarted; like the other two, it has
                    /// no fields and keeps the same serialization pattern.
                    /// </summary>
                    [global::System.Serializable, global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/Export/Session/XBadSources:1.0"), global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered]
                    public class XBadSources : global::Ch.Elca.Iiop.AbstractUserException, global::Ch.Elca.Iiop.Idl.IIdlEntity
                    {
                        #region Constructors
                        protected XBadSources(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
                        public XBadSources() : base() { }
                        #endregion
                        #region Methods
                        public override void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) { base.GetObjectData(info, context); }
                        #endregion
                    }
                    #endregion
                    #region Enums
                    /// <summary>
                    /// Marshalled by ordinal, so the implicit numbers matter: EC_NONE is 0 and
                    /// EC_NODATA is 6.
                    /// </summary>
                    [global::System.Serializable, global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/Export/Session/EState:1.0"), global::Ch.Elca.Iiop.Idl.IdlEnum]
                    public enum EState // : int
                    {
                        /// <summary>
                        /// Zero, so a default EState reads as EC_NONE and also as its alias
                        /// CREATED.
                        /// </summary>
                        EC_NONE,
                        EC_STARTED,
                        EC_STOPPED,
                        EC_CORRUPTED,
                        EC_NOSPACE,
                        EC_EXISTS,
                        EC_NODATA,
                        // Names 044 uses. ExportController: exporting (started), stopped, and finalizing,
                        // which has no state here and is appended. ExportSessionController: created (none),
                        // running (started), finished (stopped), failed (corrupted); starting and canceled
                        // have no state here and are appended.
                        SS_Finalizing,
                        STARTING,
                        CANCELED,
                        /// <summary>
                        /// These aliases add no ordinals. Because an alias shares its value, a
                        /// switch cannot have case labels for both SS_Exporting and EC_STARTED (or
                        /// RUNNING); that is a duplicate-case compile error.
                        /// </summary>
                        SS_Exporting = EC_STARTED, SS_Stopped = EC_STOPPED,
                        CREATED = EC_NONE, RUNNING = EC_STARTED, FINISHED = EC_STOPPED, FAILED = EC_CORRUPTED,
                    }
                    #endregion
                } // namespace Session_package
                #region Structs
                /// <summary>
                /// Describes one media source inside an MMContext. Auto layout lets the runtime
                /// arrange fields in memory, while the order numbers below fix their order on the
                /// wire.
                /// </summary>
                [global::System.Serializable, global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto), global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/Export/MMSource:1.0"), global::Ch.Elca.Iiop.Idl.IdlStruct, global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered]
                public struct MMSource : global::Ch.Elca.Iiop.Idl.IIdlEntity
                {
                    #region Constructors
                    /// <summary>
                    /// Copies the three arguments as given, without checks; null strings are stored
                    /// unchanged.
                    /// </summary>
                    public MMSource(string Origin, string Storage, ESourceUsage Usage)
                    {
                        this.Origin = Origin;
                        this.Storage = Storage;
                        this.Usage = Usage;
                    }
                    #endregion
                    /// <summary>
                    /// Marked as a narrow string (WideChar false), unlike the wide Name and Id of
                    /// MMContext, so changing either attribute changes how the string is encoded.
                    /// </summary>
                    [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0), global::Ch.Elca.Iiop.Idl.StringValue, global::Ch.Elca.Iiop.Idl.WideChar(false)]
                    public string Origin;
                    [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1), global::Ch.Elca.Iiop.Idl.StringValue, global::Ch.Elca.Iiop.Idl.WideChar(false)]
                    public string Storage;
                    // What the source is for (044 ExportSettingsHelper, GrabberChannel).
                    [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
                    public ESourceUsage Usage;
                }
                /// <summary>
                /// Groups one export job's named, identified set of sources and its settings for
                /// Session.Start, which takes an array of these.
                /// </summary>
                [global::System.Serializable, global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto), global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/Export/MMContext:1.0"), global::Ch.Elca.Iiop.Idl.IdlStruct, global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered]
                public struct MMContext : global::Ch.Elca.Iiop.Idl.IIdlEntity
                {
                    #region Constructors
                    /// <summary>
                    /// Stores the array references it is given; it does not copy or check the
                    /// arrays.
                    /// </summary>
                    public MMContext(string Name, string Id, MMSource[] Sources, Setting[] Settings)
                    {
                        this.Name = Name;
                        this.Id = Id;
                        this.Sources = Sources;
                        this.Settings = Settings;
                    }
                    #endregion
                    /// <summary>
                    /// Name and Id use wide strings, unlike the narrow strings of MMSource.
                    /// </summary>
                    [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0), global::Ch.Elca.Iiop.Idl.StringValue, global::Ch.Elca.Iiop.Idl.WideChar(true)]
                    public string Name;
                    [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1), global::Ch.Elca.Iiop.Idl.StringValue, global::Ch.Elca.Iiop.Idl.WideChar(true)]
                    public string Id;
                    /// <summary>
                    /// IdlSequence with bound 0 marks an unbounded sequence, so the array may have
                    /// any length.
                    /// </summary>
                    [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2), global::Ch.Elca.Iiop.Idl.IdlSequence(0L)]
                    public MMSource[] Sources;
                    [global::Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3), global::Ch.Elca.Iiop.Idl.IdlSequence(0L)]
                    public Setting[] Settings;
                }
                #endregion
                #region Enums
                /// <summary>
                /// Ordinals run from CEILING at 0 to GROUND at 2; new members belong at the end.
                /// </summary>
                [global::System.Serializable, global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/Export/ECameraPlace:1.0"), global::Ch.Elca.Iiop.Idl.IdlEnum]
                public enum ECameraPlace // : int
                {
                    CEILING,
                    WALL,
                    GROUND,
                }
                [global::System.Serializable, global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/Export/EFisheyeDisplay:1.0"), global::Ch.Elca.Iiop.Idl.IdlEnum]
                public enum EFisheyeDisplay // : int
                {
                    PTZ,
                    PERIMETER,
                }
                /// <summary>
                /// Ordinal order runs FF_ORIGINAL 0, FF_HALF 1, FF_QUARTER 2, FF_OCTANT 3, matching
                /// the names' shrinking fractions.
                /// </summary>
                [global::System.Serializable, global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/Export/EFrameFrequency:1.0"), global::Ch.Elca.Iiop.Idl.IdlEnum]
                public enum EFrameFrequency // : int
                {
                    FF_ORIGINAL,
                    FF_HALF,
                    FF_QUARTER,
                    FF_OCTANT,
                }
                /// <summary>
                /// Ordinals follow declaration order, so OF_MP4 is 5; inserting a format above it
                /// would change the value sent for MP4.
                /// </summary>
                [global::System.Serializable, global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/Export/EOutputFormat:1.0"), global::Ch.Elca.Iiop.Idl.IdlEnum]
                public enum EOutputFormat // : int
                {
                    OF_JPG,
                    OF_PDF,
                    OF_MKV,
                    OF_AVI,
                    OF_EXE,
                    OF_MP4,
                }
                /// <summary>
                /// SU_Video is 0, SU_MaskSource 1 and SU_Track 2.
                /// </summary>
                [global::System.Serializable, global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/Export/ESourceUsage:1.0"), global::Ch.Elca.Iiop.Idl.IdlEnum]
                public enum ESourceUsage // : int
                {
                    SU_Video,
                    SU_MaskSource,
                    SU_Track,
                    // The name 044 GrabberChannel uses.
                    Video = SU_Video,
                }
                [global::System.Serializable, global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/Export/EPdfLayout:1.0"), global::Ch.Elca.Iiop.Idl.IdlEnum]
                public enum EPdfLayout // : int
                {
                    PL_PORTRAIT,
                    PL_LANDSCAPE,
                }
                /// <summary>
                /// Key ordinals follow declaration order, FILE_NAME at 0 through HOME_CONTAINER at
                /// 42.
                /// </summary>
                [global::System.Serializable, global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/Export/ESettingKey:1.0"), global::Ch.Elca.Iiop.Idl.IdlEnum]
                public enum ESettingKey // : int
                {
                    FILE_NAME,
                    FILE_FORMAT,
                    USER_NAME,
                    USER_PASSWORD,
                    MAX_FILE_SIZE,
                    START_TIME,
                    END_TIME,
                    DATA_WAIT_TIME,
                    VIDEO_CODEC,
                    VIDEO_QUALITY,
                    AUDIO_CODEC,
                    AUDIO_QUALITY,
                    FRAME_FREQUENCY,
                    CROP_AREA,
                    MASK_SPACE,
                    COMMENTARY,
                    TIMESTAMP_FORMAT,
                    BACKGROUND_IMAGE,
                    SNAPSHOT_PLACE,
                    COMMENT_PLACE,
                    TIMESTAMP_PLACE,
                    FONT_INFO,
                    TEXT_COLOR,
                    PDF_LAYOUT,
                    BURN_SUBTITLE,
                    PASSWORD_HASH,
                    WATERMARK_IMAGE,
                    WATERMARK_PLACE,
                    WATERMARK_OPACITY,
                    FACE_INFO,
                    PLATE_INFO,
                    APPLY_MASK,
                    FISHEYE_INFO,
                    TIME_COMMENTS,
                    TIME_MASKS,
                    STITCHING_INFO,
                    TEXT_PLACE,
                    NATIVE_BL_INFO,
                    TIMELINE_MASK,
                    TIMELAPSE_INFO,
                    TIMEZONE_OFFSET,
                    MASK_DETECTOR,
                    HOME_CONTAINER,
                    // Settings 044's ExportSettingsHelper sends that the keys above lack; appended.
                    TRACK_COLOR,
                    /// <summary>
                    /// INVERT_MASK is 44, after TRACK_COLOR at 43; later keys must go below it so
                    /// existing ordinals keep their values.
                    /// </summary>
                    INVERT_MASK,
                }
                #endregion
                #region Interfaces
                #region Session
                /// <summary>
                /// Mapped as an IDL abstract interface. Each member's FromIdlName gives the
                /// operation name used on the wire, so a .NET member can be renamed only if that
                /// attribute keeps its value.
                /// </summary>
                [global::Ch.Elca.Iiop.Idl.InterfaceType(global::Ch.Elca.Iiop.Idl.IdlTypeInterface.AbstractInterface), global::Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/MMSS/Export/Session:1.0")]
                public interface Session : global::Ch.Elca.Iiop.Idl.IIdlEntity
                {
                    /// <summary>
                    /// Read through the IDL accessor _get_State. The value can be any EState
                    /// member, including the appended ordinals 7 to 9.
                    /// </summary>
                    [global::Ch.Elca.Iiop.Idl.FromIdlName("State")]
                    global::garvito.ru.MMSS.Export.Session_package.EState State { [global::Ch.Elca.Iiop.Idl.FromIdlName("_get_State")]get; }
                    /// <summary>
                    /// Both LastError and LastFrame are read-only attributes returned as narrow
                    /// strings.
                    /// </summary>
                    [global::Ch.Elca.Iiop.Idl.FromIdlName("LastError"), global::Ch.Elca.Iiop.Idl.WideChar(false), global::Ch.Elca.Iiop.Idl.StringValue]
                    string LastError { [global::Ch.Elca.Iiop.Idl.FromIdlName("_get_LastError")][return: global::Ch.Elca.Iiop.Idl.WideChar(false)][return: global::Ch.Elca.Iiop.Idl.StringValue]get; }
                    [global::Ch.Elca.Iiop.Idl.FromIdlName("LastFrame"), global::Ch.Elca.Iiop.Idl.WideChar(false), global::Ch.Elca.Iiop.Idl.StringValue]
                    string LastFrame { [global::Ch.Elca.Iiop.Idl.FromIdlName("_get_LastFrame")][return: global::Ch.Elca.Iiop.Idl.WideChar(false)][return: global::Ch.Elca.Iiop.Idl.StringValue]get; }
                    /// <summary>
                    /// Declared to raise XBadSources or XAlreadyStarted. The contexts and tunes
                    /// arrays are unbounded sequences, and waitSeconds is passed as a plain int.
                    /// </summary>
                    [global::Ch.Elca.Iiop.Idl.FromIdlName("Start"), global::Ch.Elca.Iiop.Idl.ThrowsIdlException(typeof(global::garvito.ru.MMSS.Export.Session_package.XBadSources)), global::Ch.Elca.Iiop.Idl.ThrowsIdlException(typeof(global::garvito.ru.MMSS.Export.Session_package.XAlreadyStarted))]
                    void Start([global::Ch.Elca.Iiop.Idl.IdlSequence(0L)]global::garvito.ru.MMSS.Export.MMContext[] contexts, [global::Ch.Elca.Iiop.Idl.IdlSequence(0L)]global::garvito.ru.MMSS.Export.Setting[] tunes, int waitSeconds);
                    /// <summary>
                    /// Named _Stop in .NET but sent as the IDL operation Stop; it declares
                    /// XNotStarted as its only user exception.
                    /// </summary>
                    [global::Ch.Elca.Iiop.Idl.FromIdlName("Stop"), global::Ch.Elca.Iiop.Idl.ThrowsIdlException(typeof(global::garvito.ru.MMSS.Export.Session_package.XNotStarted))]
                    void _Stop();
                    [global::Ch.Elca.Iiop.Idl.FromIdlName("Progress")]
                    float Progress();
                    [global::Ch.Elca.Iiop.Idl.FromIdlName("GetResult")][return: global::Ch.Elca.Iiop.Idl.IdlSequence(0L)]
                    global::garvito.ru.MMSS.Export.YieldFile[] GetResult();
                    /// <summary>
                    /// Takes a starting index and a completeOnly flag and returns the same file
                    /// type as GetResult.
                    /// </summary>
                    [global::Ch.Elca.Iiop.Idl.FromIdlName("GetResultPaged")][return: global::Ch.Elca.Iiop.Idl.IdlSequence(0L)]
                    global::garvito.ru.MMSS.Export.YieldFile[] GetResultPaged(int startIndex, bool completeOnly);
                    /// <summary>
                    /// Declares no user exceptions.
                    /// </summary>
                    [global::Ch.Elca.Iiop.Idl.FromIdlName("Destroy")]
                    void Destroy();
                }
                #endregion
                #endregion
            } // namespace Export
        } // namespace MMSS
    } // namespace ru
} // namespace garvito
