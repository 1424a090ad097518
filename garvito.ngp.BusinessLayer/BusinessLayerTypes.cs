/*
 * Declares shared business-layer types: enums for notifier, password, server, telemetry and
 * analytics-source states, plain data structs, callback delegates, interfaces for a remote file
 * system, and string keys for statistics. None of these types holds state or calls the others;
 * they are linked only by references. RemoteFile and RemoteFolder extend RemoteFileSystemObject,
 * and a folder exposes its children through typed collections of both.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
	/// <summary>
	/// Values are implicit and start at None = 0; OK and Ok are separate members (6 and 7), so a
	/// check for one does not match the other.
	/// </summary>
	public enum NotifierTestResult
	{
		None,
		Executing,
		Succeeded,
		Failed,
		Error,
		InProcess,
		OK,
		Ok,
		Pending
	}
		
	/// <summary>
	/// EMail equals Email (1) and GSM equals Gsm (0), so each pair is the same number; ToString on
	/// such a value returns one of the two names, not necessarily the one written in code.
	/// </summary>
	public enum NotifierType
	{
		Gsm,
		Email,
		AudioHost,
		AudioIpint,
		Both,
		Speaker,
		EMail = Email,
		GSM = Gsm
	}

	public interface WNetObject
	{
		string Username { get; }
		string Password { get; }
		void Disconnect();
	}



	/// <summary>
	/// Holds an id and the four box edges as doubles; this struct does not fix their units.
	/// </summary>
	public struct ObjectInfo
	{
		public Int32 id;
		public double left;
		public double top;
		public double right;
		public double bottom;
	}

	public delegate void PackageDownloadProgressDelegate(double percent);

	/// <summary>
	/// The explicit numbers give -1 for infinite, 0 for expired and 1 for regular, so reordering
	/// the members keeps these values.
	/// </summary>
	public enum PasswordExpirationType
	{
		PVTInfinite = -1,
		PVTExpired = 0,
		PVTRegular = 1
	}

	public delegate void PermissionsChangedEventHandler(object sender, EventArgs e);

	/// <summary>
	/// Adds size and use mode to the name, path, parent and permission members inherited from
	/// RemoteFileSystemObject.
	/// </summary>
	public interface RemoteFile : RemoteFileSystemObject
	{
		long Size { get; set; }
		FSPermissions UseMode { get; set; }
	}

	/// <summary>
	/// Name can be set, while Path, Parent and Permissions are read-only.
	/// </summary>
	public interface RemoteFileSystemObject
	{
		string Name { get; set; }
		string Path { get; }
		RemoteFolder Parent { get; }
		FSPermissions Permissions { get; }
		bool IsSameLocation(RemoteFileSystemObject other);
	}

	/// <summary>
	/// T must implement RemoteFileSystemObject; items are looked up, created and removed by name,
	/// and Remove also has an overload that takes the item itself.
	/// </summary>
	public interface RemoteFileSystemObjectCollection<T> : System.Collections.Generic.IEnumerable<T>, System.Collections.IEnumerable where T : RemoteFileSystemObject
	{
		T this[string name] { get; }
		T Create(string name);
		bool Remove(string name);
		bool Remove(T item);
		void Update();
	}

	/// <summary>
	/// Child folders and files come as two separate typed collections; one GetFolder overload takes
	/// a path together with a username and password.
	/// </summary>
	public interface RemoteFolder : RemoteFileSystemObject
	{
		RemoteFileSystemObjectCollection<RemoteFolder> Folders { get; }
		RemoteFileSystemObjectCollection<RemoteFile> Files { get; }
		long FreeSpace { get; }
		long TotalSpace { get; }
		RemoteFile RawContent { get; }
		FSPermissions DirectAccessPermissions { get; }
		RemoteFolder GetFolder(string name);
		RemoteFolder GetFolder(string path, string username, string password);
		RemoteFile GetFile(string name);
	}

	/// <summary>
	/// In a default instance Limits is null, as with any array field of a struct.
	/// </summary>
	public struct Restrictions
	{
		public Limit[] Limits;
	}

	public struct SEndpointArchiveStatisticsRequest
	{
		public string EndpointName;
		public string[] ArchiveNames;
	}

	public struct SHostStatus
	{
		public bool IsFree;
		public string Host;
		public EHostStatus Status;
		public DateTime Timestamp;
		public string Endpoints;
		public string NativeBLEndpoints;
		public string Domain;
		public string Certificate;
		public int SystemIntegrity;
	}

	public struct SearchFilter
	{
		public string type;
		public System.Collections.Generic.IEnumerable<string> subjects;
		public System.Collections.Generic.IEnumerable<string> values;
		public System.Collections.Generic.IEnumerable<string> texts;
	}

	/// <summary>
	/// Each array field is null unless it is set, so readers must handle null as well as empty for
	/// every added, modified and removed list.
	/// </summary>
	public struct SecurityConfigPacket
	{
		public Guid[] RemovedUsers;
		public Guid[] RemovedRoles;
		public Guid[] RemovedOperations;
		public Guid[] RemovedLDAPServers;
		public UserAssignment[] RemovedUserAssignments;
		public RoleInfo[] ModifiedRoles;
		public UserInfo[] ModifiedUsers;
		public OperationInfo[] ModifiedOperations;
		public LDAPServer[] ModifiedLDAPServers;
		public RoleInfo[] AddedRoles;
		public UserInfo[] AddedUsers;
		public OperationInfo[] AddedOperations;
		public UserAssignment[] AddedUserAssignments;
		public LDAPServer[] AddedLDAPServers;
		public PasswordPolicy[] PwdPolicy;
		public IPFilter[] IPFilters;
		public IPFilter[] TrustedIPList;
		public int SystemIntegrityReactionMode;
	}

	public enum SeekPosition
	{
		/// <summary>
		/// Begin is 0, End is 1 and Current is 2, which differs from System.IO.SeekOrigin, where
		/// Current is 1 and End is 2; a plain cast between the two swaps End and Current.
		/// </summary>
		Begin,
		End,
		Current
	}

	/// <summary>
	/// OFFLINE is 0, so it is the value of an unset field; Online is an alias for ONLINE (1).
	/// </summary>
	public enum ServerState
	{
		OFFLINE,
		ONLINE,
		Online = ONLINE
	}

	/// <summary>
	/// Ok is 0, the default value.
	/// </summary>
	public enum SetPasswordError
	{
		Ok,
		NotUnique,
		WasInUse
	}

	public delegate void SharedConfigChangedDelegate(ISharedConfig newConfig);

	public delegate void SourcesChangedDelegate(System.Collections.Generic.IEnumerable<string> sourceNames);

	public enum SpeakMode
	{
		PlayOnServer,
		PlayOnClients,
		Core,
		Stream
	}

	public delegate void SponsorHostDomainChangedDelegate(string node);

	/// <summary>
	/// Fields are const, so their strings are copied into any assembly compiled against them;
	/// changing a value requires rebuilding the callers.
	/// </summary>
	public static class Statistics
	{
		public const string LIVE_FPS = "fps";
		public const string LIVE_KEY_FPS = "keyFps";
		public const string LIVE_BITRATE = "bitrate";
		public const string LIVE_WIDTH = "width";
		public const string LIVE_HEIGHT = "height";
		public const string LIVE_MEDIA_TYPE = "media_type";
		public const string LIVE_STREAM_TYPE = "stream_type";
		public const string SERVICE_STATE = "service_state";
        public const string ARCHIVE_CAHHEL_FPS = "archive_channel_fps";
		public const string ARCHIVE_CHANNEL_BITRATE = "archive_channel_bitrate";
		public const string ARCHIVE_CHANNEL_LOSS = "archive_channel_loss";
		public const string ARCHIVE_CHANNEL_STARVING = "archive_channel_starving";
		public const string REPLICATION_CHANNEL_PROGRESS = "replication_channel_progress";
		public const string REPLICATION_CHANNEL_STATE = "replication_channel_state";
		public const string ARCHIVE_FEED_OVERFLOW = "archive_feed_overflow";
		public const string ARCHIVE_VOLUME_WRITE_SPEED = "archive_volume_write_speed";
		public const string ARCHIVE_VOLUME_READ_SPEED = "archive_volume_read_speed";
		public const string ARCHIVE_VOLUME_WRITE_RATIO = "archive_volume_write_ratio";
		public const string ARCHIVE_VOLUME_READ_RATIO = "archive_volume_read_ratio";
		public const string ARCHIVE_VOLUME_USAGE = "archive_volume_usage";
		public const string ARCHIVE_USAGE = "archive_usage";
		public const string ARCHIVE_VOLUME_STATE = "archive_volume_state";
        public const string CPU_TOTAL_USAGE = "cpu_total_usage";
        public const string MEMORY_TOTAL_USAGE = "memory_total_usage";
        public const string NET_MAX_USAGE = "net_max_usage";
        public const string DISK_SPACE_USAGE = "disk_space_usage";
        public const string WATER_LEVEL = "water_level";

		/// <summary>
		/// UNDEFINED is an alias for TREND_NONE (0), which is also the default.
		/// </summary>
		public enum Trend
		{
			TREND_NONE,
			TREND_RISING,
			TREND_FALLING,
			TREND_LEAVING,
			UNDEFINED = TREND_NONE
		}
	}

	public struct StitchingInfo
	{
		public Int32 StitchingId;
		public double[] IntrinsicCameraMatrix;
		public double[] RotationMatrix;
		public System.Drawing.Size ImageSize;
		public double Brightness;
		public System.Drawing.RectangleF CropArea;
		public double Ratio;
		public int WarpType;
	}

	public enum TagAndTrackPriority
	{
		EOFF,
		EMANUAL,
		EAUTOMATIC,
		EUSER_PRIORITY
	}

	/// <summary>
	/// Values run by position from Absolute = 0 to TPM_Tour = 9; adding a member anywhere but the
	/// end renumbers the members after it.
	/// </summary>
	public enum TelemetryParamMode
	{
		Absolute,
		Relative,
		Continous,
		Auto,
		Speed,
		SpeedEx,
		TPM_Continuous,
		TPM_Speed,
		TPM_Step,
		TPM_Tour
	}

	public delegate void TimezoneDeniedEventHandler(object sender, EventArgs e);

	public struct TrackId
	{
		public Int32 Id;
		public TimeRange Range;
	}

	/// <summary>
	/// ExpiresAt is a plain Int32, not a DateTime, and its unit is not defined here.
	/// </summary>
	public struct User2PwdData
	{
		public Guid UserId;
		public string Password;
		public Int32 ExpiresAt;
	}

	public struct VideowallInfo
	{
		public string hostname;
		public Int32 pid;
		public Int32 ppid;
		public string name;
		public string descriptiveName;
		public VideowallStatusDesc status;
		public IVideowall wallProxy;
	}

	public struct VmdaSchema
	{
		public string name;
		public string id;
	}

	/// <summary>
	/// _Any comes last with value 10, after the nine named source kinds and VmdaBackground.
	/// </summary>
	public enum VmdaSourceType
	{
		Vmda,
		Volume,
		HumanBone,
		Mask,
		TemperatureMatrix,
		DepthMask,
		AnalyticsChannel,
		Human,
		Remote,
		VmdaBackground,
		_Any
	}
}
