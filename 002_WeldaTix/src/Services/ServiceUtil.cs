/*
 * SignRequest sets an X-AUTH header to the Base64 HMAC-SHA256 of the UTF-8 request data keyed by
 * the secret, and GetTimestamp gives whole seconds since the Unix epoch, truncated by the cast.
 */
using System;
using System.IO;
using System.Text;
using WeldaTix;

using UnityEngine;
using UnityEngine.Networking;

namespace WeldaTix.Services
{
    internal class ServiceUtil
    {
        public static void SignRequest( UnityWebRequest www, string data, string secret )
        {
            string x_auth = Utility.GenerateBase64HMAC ( new MemoryStream( Encoding.UTF8.GetBytes( data ), false ), secret );
            www.SetRequestHeader( "X-AUTH", x_auth );
        }

        public static long GetTimestamp ()
        {
            return ( long ) ( DateTime.UtcNow.Subtract( new DateTime( 1970, 1, 1 ) ) ).TotalSeconds;
        }
    }
}
