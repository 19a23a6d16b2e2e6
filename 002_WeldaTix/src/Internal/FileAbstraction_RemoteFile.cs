/*
 * Wraps a WWW request for a URL; the request starts in the constructor, IsDone polls it, and the
 * bytes are read once it finishes.
 */
using UnityEngine;

namespace WeldaTix.Internal
{
    /// <summary>
    /// Opens a remote file available at a URL
    /// </summary>
    internal class FileAbstraction_RemoteFile : FileAbstraction
    {
        WWW file;

        public FileAbstraction_RemoteFile ( string filePath )
        {
            Logging.LogInternal("Opening remote file " + filePath);

            file = new WWW( filePath );
        }

        public override bool IsDone()
        {
            return file.isDone;
        }

        protected override byte[] GetBytes()
        {
            return file.bytes;
        }
    }
}
