/*
 * Defines XML-serializable settings for a storage configuration: volumes, media sources, backup
 * sources, and contexts that group sources, backups and string meta parameters. Source and context
 * IDs can be derived deterministically by hashing a name into a Guid with MD5. Contexts prefix the
 * name before hashing, so one string yields different IDs as a source and as a context.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;
using system = System;

using garvito.ngp.Common.Config;

namespace MMSTORAGE_CONFIGURATOR
{
    #region misc settings structs

    public class VolumeSettings
    {
        /// <summary>
        /// The Order values fix the sequence of elements in the serialized XML.
        /// </summary>
        [XmlElement("file_name", Order = 1)]
        public string FileName;
        [XmlElement("username", Order = 2)]
        public string UserName;
        [XmlElement("password", Order = 3)]
        public string SerializedPassword 
        { 
            get { 
                if (string.IsNullOrEmpty(Password)) return ""; 
                else
                {
                    // The element holds the Base64 of the password's UTF-8 bytes; a null or empty
                    // password is written as an empty string.
                    return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Password));
                }
            } 
            set 
            {
                if (string.IsNullOrEmpty(value))
                {
                    Password = "";
                }
                else
                {
                    // Reverses the getter; a value that is not valid Base64 makes
                    // Convert.FromBase64String throw during deserialization.
                    Password = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(value));
                }
            }
        }
        /// <summary>
        /// Kept out of the XML so only the encoded form above is serialized.
        /// </summary>
        [XmlIgnore]
        public string Password;
        [XmlElement("readonly", Order = 4)]
        public int ReadOnly;
        [XmlElement("auto_mount", Order = 5)]
        public int AutoMount;
    }
    
    public class SourceSettings
    {
        [XmlElement("name")]
        public string Name;
        [XmlElement("id")]
        public Guid ID;
        [XmlElement("fps")]
        public float Fps;
        [XmlElement("depth_restriction")]
        public UInt64 Depth = 0;
        [XmlElement("prerecording")]
        public UInt32 PreRecording;
        [XmlElement("auto_connect")]
        public int AutoConnect;

        /// <summary>
        /// The 16-byte MD5 of the ASCII bytes becomes the Guid, so equal strings always give equal
        /// IDs; non-ASCII characters are encoded as '?', so strings differing only there collide.
        /// </summary>
        public static Guid GetHash(string source)
        {
            // All calls go through one shared lock, though each call creates and disposes its own
            // provider.
            lock (_locker) 
            {
                using (var md5 = new MD5CryptoServiceProvider())
                {
                    var result = md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(source));
                    return new Guid(result); 
                }
            }
        }
        static readonly object _locker = new object();
    }
    
    public class BackupSourceSettings : SourceSettings
    {
        [XmlElement("reserve")]
        public string ReserveSource;
    }

    public class ContextSettings
    {
        [XmlElement("name")]
        public string Name;
        [XmlElement("id")]
        public Guid ID;
        [XmlElement("sources")]
        public BoostVector<SourceSettings> Sources = new BoostVector<SourceSettings>();
        [XmlElement("backups")]
        public BoostVector<BackupSourceSettings> Backups = new BoostVector<BackupSourceSettings>();
        // 044's Archive carries a context's meta parameters over from the online configuration
        [XmlElement("meta_parameters")]
        public BoostMap<string, string> MetaParameters = new BoostMap<string, string>();

        public ContextSettings()
        {
            // Only Sources gets an explicit version; Backups keeps its default.
            Sources.version = new string[] { "0" };
        }

        public static Guid GetHash(string source)
        {
            // Hashing "context:cam1" rather than "cam1" keeps this ID apart from a source's ID
            // built from the same name.
            return SourceSettings.GetHash("context:" + source);
        }
    }

    #endregion
}
