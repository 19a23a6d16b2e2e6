/*
 * Builds paths into the on-disk cache and the streaming assets package, opens files from the
 * cache, the package or a URL as FileAbstraction objects, and prepares or wipes the cache folders.
 * Everything is static, so CachePath and LocalPath are shared by all callers. Init should run
 * before anything writes into the cache, and again after ClearCache, because File.Open does not
 * create missing folders.
 */
using System.IO;

using UnityEngine;

namespace WeldaTix.Internal
{
    /// <summary>
    /// This manages all interactions between the SDK and asset files
    /// </summary>
    internal class AssetManager
    {
        public static string CachePath = Application.persistentDataPath + "/gwcache/";

        public static string LocalPath = "";

        public static string GetCachedPathForFile( string file )
        {
            // Example: file "ab12" gives persistentDataPath + "/gwcache/files/ab12".
            return CachePath + "files/" + file;
        }

        public static string GetLocalPathForFile( string file, bool gameFile = true )
        {
            string pathPosition = "";

            if ( gameFile )
            {
                pathPosition = "/" + LocalPath;
            }

            if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.OSXPlayer )
            {
                return Application.streamingAssetsPath + pathPosition + "/" + file;
            }

            return "file://" + Application.streamingAssetsPath + pathPosition + "/" + file;
        }

        internal static FileAbstraction OpenCachedFile( string file )
        {
            string path = GetCachedPathForFile( file );
            if ( File.Exists( path ) )
                return new FileAbstraction_CachedFile( path );
            // Null means nothing is cached under that name; RemoteAsset treats it as a cue to
            // download.
            return null;
        }
               
        internal static FileAbstraction_RemoteFile OpenRemoteFile( string fileURL )
        {
            return new FileAbstraction_RemoteFile( fileURL );
        }

        internal static FileAbstraction OpenPackageFile( string file, bool gameFile = true )
        {
            return new FileAbstraction_PackageFile( GetLocalPathForFile( file, gameFile) );
            
        }

        public static void Init()
        {
            Directory.CreateDirectory( CachePath + "files/" );
            Directory.CreateDirectory( CachePath + "analytics/" );

            Directory.CreateDirectory( CachePath + "analytics_tmp/" );
           
        }

        internal static RemoteAsset DownloadOrCached( string filename, string URL, string fileHash, bool bForceDownload = false )
        {
            // Always marked as not in the package, so RemoteAsset reads the cache, or downloads
            // when the cache misses or bForceDownload is set.
            return new RemoteAsset( fileHash,
                false,
                URL,
                bForceDownload);
        }

        public static void ClearCache()
        {
            try
            {
                Directory.Delete( CachePath, true );
            }
            catch ( System.IO.DirectoryNotFoundException )
            { }
        }
    }
}
