/*
 * Holds one license key, given either as raw bytes or as a string, and turns it into parsed
 * LicenseKeyData on demand. Each form is filled from the other on first access by an ASCII
 * conversion. The Xml property passes the string form through Ls_tool.Action and then
 * LicenseKeyParser.Parse under a lock, and caches the result.
 */
using garvito.ngp.Common.Logging;
using System;

namespace garvito.ngp.BusinessLayer.Impl
{

    internal class LicenseKey
    {
        // Encrypted
        private readonly bool _hasKey;
        private byte[] _key;
        // Base64
        private string _keyBase64;
        // Xml
        private LicenseKeyData _xml;

        private bool hasKey => _hasKey;


        private readonly object _xmlLock = new object();

        public LicenseKey(byte[] key)
        {
            _key = key;
            // A zero-length array counts as no key, and a null array throws here.
            _hasKey = key.Length != 0;
        }
        public LicenseKey(string key)
        {
            _keyBase64 = key;
            _hasKey = !string.IsNullOrEmpty(key);
        }

        public byte[] Key
        {
            get
            {
                // Only the string constructor leaves this null, so the bytes are made once from
                // the stored string's ASCII characters and cached.
                if (_key == null)
                {
                    _key = System.Text.Encoding.ASCII.GetBytes(_keyBase64);
                }
                return _key;
            }
        }
        public string KeyBase64
        {
            get
            {
                if (_keyBase64 == null)
                {
                    _keyBase64 = System.Text.Encoding.ASCII.GetString(Key);
                }
                return _keyBase64;
            }
        }

        public LicenseKeyData Xml
        {
            get
            {
                // The lock makes concurrent first readers share one parse; if parsing throws, _xml
                // stays null and the next read tries again.
                lock (_xmlLock)
                {
                    // Parse if not done yet
                    if (_xml == null)
                    {
                        if (hasKey)
                        {
                            try
                            {
                                _xml = LicenseKeyParser.Parse(Ls_tool.Action("--rm-sign 0 --xml", KeyBase64));
                            }
                            catch (Exception e)
                            {
                                Log.Error(e);
                                throw new LicenseFailedException(LicenseFailedReason.Undefined, "Can't parse license document");
                            }
                        }
                        else
                        {
                            // With no key, callers get empty data: no nodes, no restrictions and
                            // default DateTime values.
                            _xml = new LicenseKeyData();
                        }
                    }
                }
                return _xml;
            }
        }
    }
}
