/*
 * Saves and loads objects as XML files, one per key, in a fixed folder under the user's local
 * application data that the constructor creates if absent. Writes go to key.tmp, which
 * switchTempFile then moves over key.xml. Reads first promote any leftover key.tmp in the same
 * way. Serialize, Deserialize and Remove log their failures and return false, null or nothing
 * instead of throwing.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;

using lorvivio.Interfaces;
using garvito.ngp.Common.Logging;

namespace lorvivio.Utility
{
    [Export(typeof(IPersistentStorage))]
    public class PersistentStorage : IPersistentStorage
    {
        private readonly string _storagePath = Path.Combine(
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), 
            "Belnorio", "Arkiv", "LorvivioStorage");
        public PersistentStorage()
        {
            if (!Directory.Exists(_storagePath))
            {
                Directory.CreateDirectory(_storagePath);
            }
        }

        public bool Serialize<T>(string key, T obj) where T : class
        {
            try
            {
                var serializer = new XmlSerializer(typeof (T));
                // Writing to the temporary file first leaves the existing .xml intact if
                // serialization throws part-way.
                using (var stream = File.Create(getTempObjectPathByKey(key)))
                {
                    serializer.Serialize(stream, obj);
                    
                }
                // switchTempFile logs and swallows its own errors, so true is returned even if the
                // move failed; the .tmp then stays and the next Deserialize retries the move.
                switchTempFile(key);
                return true;
            }
            catch (System.Exception ex)
            {
                Log.Error(ex, "Error while storing lorvivio data by key '{0}'", key);
                try
                {
                    // Removes the partial temporary file so a later Deserialize does not promote
                    // it.
                    File.Delete(getTempObjectPathByKey(key));
                }
                catch (System.Exception deleteEx)
                {
                    Log.Error(deleteEx, "Can't remove temporary file for key '{0}'", key);
                }
            }

            return false;
        }

        public T Deserialize<T>(string key) where T : class, new()
        {
            try
            {
                // Promotes a pending .tmp first, so a write whose move did not happen is still
                // what gets read.
                switchTempFile(key);
                var path = getObjectPathByKey(key);
                if (!File.Exists(path))
                {
                    // A missing file yields null for these reference types, the same result as a
                    // read error.
                    return default(T);
                }

                var serializer = new XmlSerializer(typeof (T));
                // A DTD in the file makes reading throw, and no external resources are resolved.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (var stream = File.OpenRead(path))
                using (var reader = XmlReader.Create(stream, settings))
                {
                    return (T)serializer.Deserialize(reader);
                }
            }
            catch (System.Exception ex)
            {
                Log.Error(ex, "Error while storing lorvivio data by key '{0}'", key);
            }

            return null;
        }

        public void Remove(string key)
        {
            try
            {
                // File.Delete does not throw for a missing file, so removing an absent key does
                // nothing.
                File.Delete(getObjectPathByKey(key));
            }
            catch (System.Exception ex)
            {
                Log.Error(ex, "Can't remove object '{0}' from storage", key);
            }
        }

        private void switchTempFile(string key)
        {
            var temp = getTempObjectPathByKey(key);
            var path = getObjectPathByKey(key);

            try
            {
                if (File.Exists(temp))
                {
                    if (File.Exists(path))
                    {
                        // File.Move does not overwrite an existing target, hence the delete first;
                        // between the two calls only the .tmp exists.
                        File.Delete(path);
                    }

                    File.Move(temp, path);
                }
            }
            catch (System.Exception ex)
            {
                Log.Error(ex, "Error while trying to switch temporary file for key '{0}'", key);
            }
            
        }
        private string getObjectPathByKey(string key) 
        {
            // The key is combined with the folder unchanged, so it must be usable as part of a
            // file name.
            return Path.Combine(_storagePath , string.Format("{0}.xml", key));
        }

        private string getTempObjectPathByKey(string key)
        {
            return Path.Combine(_storagePath, string.Format("{0}.tmp", key));
        }
    }
}
