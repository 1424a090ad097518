/*
 * Lower-case object type names held in a parsed command's ObjectType; the start replication
 * command sets IPINT when it builds the update for a camera's IP device.
 */
namespace lorvivio.Parsers
{
    public static class ObjectTypes
    {
        /// <summary>
        /// Object type of the update that sets "/maxRecordingPlaybackSpeed" for an import.
        /// </summary>
        public const string IPINT = "ipint";
        public const string DEVICE_NODE = "devicenode";
        public const string GSM = "gsmnotifier";
        public const string MAIL = "mailnotifier";
        public const string SPEAKER = "audionotifier";
        public const string ARCHIVE = "archive";
        public const string BINDING = "binding";
        public const string GROUP = "group";
        public const string DETECTOR = "detector";
        public const string VISUAL_ELEMENT = "visualelement";
        public const string WEB_SERVER = "webserver";
        public const string USER = "user";
        public const string ROLE = "role";
        public const string RULE = "rule";
        public const string CAMERA = "camera";
        public const string VMDA_DATA = "vmdadata";
        public const string CONFIGURATION = "configuration";
        public const string CLOUD = "cloud";
    }
}
