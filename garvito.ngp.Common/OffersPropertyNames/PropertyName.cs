/*
 * Holds the string keys used as property names, as public static fields grouped by blank lines.
 * Callers refer to a field instead of repeating the literal. Spellings mix snake_case and
 * camelCase, so each key must be used exactly as written.
 */
namespace garvito.ngp.Common.OffersPropertyNames
{
    public static class PropertyName
    {
        public static string ORIGIN = "origin";
        public static string MIME_TYPE = "mimetype";
        public static string ACCESS_POINT = "access_point";
        public static string FRIENDLY_NAME = "friendly_name";
        public static string FRIENDLY_ID = "friendly_id";

        /// <summary>
        /// This group uses camelCase spellings, unlike the snake_case keys above it.
        /// </summary>
        public static string MEDIA_SOURCE = "mediaSource";
        public static string REPLICATION_SOURCE = "replicationSource";
        public static string STORAGE = "storage";
        public static string BINDING_NAME = "bindingName";
        public static string RESERVE_SOURCE = "reserveSource";

        public static string DATA_SUPPLIER = "data_supplier";
        public static string PARENT_DETECTOR = "parent_detector";

        public static string EXTERNAL_RECOGNIZER_NAME = "external_recognizer_name";

        public static string EVENT_SUPPLIER = "event_supplier";

        /// <summary>
        /// Keys describing a device: its identity, vendor, model, firmware, driver, network
        /// address, port and a free-text comment.
        /// </summary>
        public static string ID = "id";
        public static string VENDOR = "vendor";
        public static string MODEL = "model";
        public static string FIRMWARE_VERSION = "firmware_version";
        public static string DRIVER = "driver";
        public static string DRIVER_VERSION = "driver_version";
        public static string IP_ADDRESS = "ip_address";
        public static string IP_PORT = "ip_port";
        public static string MAC_ADDRESS = "mac_address";
        public static string COMMENT = "comment";
    }
}
