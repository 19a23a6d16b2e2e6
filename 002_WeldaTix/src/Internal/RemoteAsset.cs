/*
 * Fetches one asset identified by its hash as a polled state machine: the constructor picks the
 * source, and each Update call advances one step from Downloading through hash checking to an
 * optional cache write, ending in Complete or Corrupt. Update returns true while further polls are
 * needed and false once finished. Downloaded data is written into the cache under its hash, so a
 * LocalAsset from GetLocalAsset can later read it from there.
 */
using UnityEngine;
using System.IO;

namespace WeldaTix.Internal
{
    /// <summary>
    /// Deals with downloading remote assets and creating a local copy of them
    /// </summary>
    internal class RemoteAsset
    {
        AssetState state;
        FileAbstraction file;
        bool requiresDiskWrite;
        string fileHash;
        bool inPackage;
        /// Was the asset force downloaded?
        bool isForced;
        bool isLocal;
        /// Has the write to the cache been started?
        bool writeStarted;

        public bool IsLocalFile()
        {
            return isLocal;
        }

        public bool IsForceDownloaded()
        {
            return isForced;
        }

        public RemoteAsset( string fileHash, bool inPackage, string fileURL, bool bForceDownload)
        {
            this.fileHash   = fileHash;
            this.isForced   = bForceDownload;
            this.isLocal    = false;
            this.inPackage  = inPackage;

            // Package copies are used unless a download is forced; otherwise the cache is tried,
            // and a cache miss or forced download switches to the URL and marks the result for
            // writing.
            if ( inPackage && !bForceDownload )
            {
                file = AssetManager.OpenPackageFile( fileHash );
            }
            else
            {
                file = AssetManager.OpenCachedFile( fileHash );
                if ( file == null || bForceDownload )
                {
                    requiresDiskWrite = true;
                    file = AssetManager.OpenRemoteFile( fileURL );
                }
            }

            // Example: not in the package, cached and not forced gives isLocal true and no disk
            // write.
            isLocal = !requiresDiskWrite;

            state = AssetState.Downloading;
        }

        public bool Update()
        {
            switch ( state )
            {
            case AssetState.Downloading:
                if ( !file.IsDone() )
                    return true;
                if ( requiresDiskWrite )
                    Logging.LogInternal( "Asset download complete: " + fileHash );
                state = AssetState.CheckingFileHash;
                return true;

            case AssetState.CheckingFileHash:
                // Compares the SHA-256 of the bytes, as lowercase hex, with fileHash ignoring
                // case.
                if ( Utility.VerifyHash( file.bytes, fileHash ) )
                {
                    if ( requiresDiskWrite )
                    {
                        state = AssetState.WritingFile;
                        return true;
                    }
                    file = null;
                    state = AssetState.Complete;
                    return false;
                }
                if ( requiresDiskWrite )
                    Logging.LogErrorInternal( "Asset download failed file hash check: " + fileHash );

                // Returning false marks the asset as finished; IsCorrupt lets callers tell this
                // from success.
                state = AssetState.Corrupt;
                return false;

            case AssetState.WritingFile:
                // The write is started once; later polls wait for its callback.
                if ( writeStarted )
                    return true;
                writeStarted = true;
                // FileMode.Create replaces any existing cached copy with the same hash.
                var stream = File.Open( AssetManager.GetCachedPathForFile( fileHash ), FileMode.Create );
                stream.BeginWrite( file.bytes, 0, file.bytes.Length, ( result ) => 
                {
                    stream.EndWrite( result );
                    stream.Close();
                    // Set from the write callback, so Update keeps returning true until the write
                    // ends.
                    state = AssetState.Complete;
                }, stream );
                return true;

            case AssetState.Complete:
                return false;

            default:
                Logging.Log( "Entered an undefined state." );
                return false;
            }
        }

        public bool IsCorrupt()
        {
            return ( state == AssetState.Corrupt );
        }

        public LocalAsset GetLocalAsset()
        {
            return new LocalAsset( fileHash, inPackage );
        }

        public AssetState CurrentState()
        {
            return state;
        }
    }
}
