using System.IO;
using System.Text;
using System.Security.Cryptography;
using System;

namespace WeldaTix
{
    /// <summary>
    /// Used to verify hashes
    /// </summary>
    internal class Utility
    {
        /// <summary>
        /// Checks to see if the hash of the content string matches the target hash.
        /// </summary>
        public static bool VerifyHash( string contents, string hash )
        {
            // Hashes the ASCII bytes, so non-ASCII characters become '?' before hashing. The
            // expected hash must be produced the same way.
            return VerifyHash( Encoding.ASCII.GetBytes( contents ), hash );
        }

        /// <summary>
        /// Checks to see if the hash of the content  array matches the target hash.
        /// </summary>
        public static bool VerifyHash( byte[] contents, string hash )
        {
            return VerifyHash( new MemoryStream( contents, false ), hash );
        }

        /// <summary>
        /// Checks to see if the hash of the content  stream matches the target hash.
        /// </summary>
        public static bool VerifyHash( Stream stream, string hash )
        {
            // Both sides are compared as lowercase hex without dashes. For example, bytes 0xAB
            // 0x01 give "ab01", so the expected hash may use either case. The stream is read from
            // its current position.
            return (BitConverter.ToString(new SHA256Managed().ComputeHash(stream)).Replace("-", string.Empty).ToLower()) == hash.ToLower();
        }

        public static string GenHash( string contents )
        {
            SHA256Managed sha = new SHA256Managed();
            Stream stream = new MemoryStream( Encoding.ASCII.GetBytes( contents ), false );
            // Gives the 64-character lowercase hex form that VerifyHash compares against.
            return (BitConverter.ToString( sha.ComputeHash( stream ) ).Replace( "-", string.Empty ).ToLower());
        }

        public static string GenerateBase64HMAC ( Stream stream, string key )
        {
            // The key is UTF-8 encoded, and the 32-byte MAC is returned as 44 Base64 characters.
            HMACSHA256 hash = new HMACSHA256(Encoding.UTF8.GetBytes(key));

            return Convert.ToBase64String(hash.ComputeHash(stream));
        }
    }
}
