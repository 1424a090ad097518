/*
 * Turns passwords into Base64 SHA-256 digests repeated a set number of rounds. It also converts
 * strings to and from Base64 using the default code page, or optionally UTF-8 when decoding. A
 * stored hash must be created and checked with the same round count.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.Common
{
    public static class CryptoHelper
    {
        const string INITIALIZATION_VECTOR_FOR_PASSWORD_HASH = "E73B70D1A5C4";
        const uint DEFAULT_NUMBER_OF_ADDITIONAL_PASSWORD_HASH_ROUNDS = 10000;

		/// <summary>
		/// Возвращает хеш пароля нужное число раз
		/// </summary>
		/// <param name="password">Исходный пароль</param>
		/// <param name="numberOfAdditionalHashRounds">Число хеширований после первого (должно совпадать для создания и проверки пароля)</param>
		/// <returns></returns>
        public static string EncodePassword(string password, uint numberOfAdditionalHashRounds)
        {
            UnicodeEncoding encoder = new UnicodeEncoding();
            // The constant prefix and the password are joined and encoded as UTF-16 little-endian,
            // two bytes per character.
            byte[] unhashedBytes = encoder.GetBytes(INITIALIZATION_VECTOR_FOR_PASSWORD_HASH + password);

			SHA256Managed sha256 = new SHA256Managed();

			byte[] hashedBytes = sha256.ComputeHash(unhashedBytes);
			
			// Each round rehashes the previous 32-byte digest. The default 10000 extra rounds make
			// 10001 SHA-256 passes in all, while 0 leaves only the first hash.
			for(uint i=0; i<numberOfAdditionalHashRounds; i++)
			{
				hashedBytes = sha256.ComputeHash(hashedBytes);
			}			
			
			return Convert.ToBase64String(hashedBytes);
		}

        /// <summary>
        /// Возвращает хеш пароля 
        /// </summary>
        /// <param name="password">Исходный пароль</param>
        /// <returns></returns>
        public static string EncodePassword(string password)
        {
            return EncodePassword(password, DEFAULT_NUMBER_OF_ADDITIONAL_PASSWORD_HASH_ROUNDS);
        }

		public static string EncodeStringToBase64(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}
			// Encoding.Default follows the machine's code page, so decoding needs the same setting
			// to recover the text.
			byte[] bytes = Encoding.Default.GetBytes(value);
			return Convert.ToBase64String(bytes);
		}

		public static string DecodeFromBase64(string value, bool useUtf8Encoding = false)
		{
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}
			string result = "";
            try
            {
                byte[] bytes = Convert.FromBase64String(value);
                if (useUtf8Encoding)
                {
                    result = Encoding.UTF8.GetString(bytes);
                }
                else
                {
                    result = Encoding.Default.GetString(bytes);
                }
            }
            catch (FormatException formatException)
            {
                Log.Error(formatException, "[CryptoHelper] - DecodeFromBase64 : an error occurred in attempt to decode base64 string");
            }
            return result;
		}
    }
}
