/*
 * Reads a whole cached file into memory asynchronously, sizing the buffer from the file length and
 * marking itself done when the read callback closes the stream.
 */
using System;
using System.IO;

using UnityEngine;

namespace WeldaTix.Internal
{
    /// <summary>
    /// Opens a file cached on disk
    /// </summary>
    internal class FileAbstraction_CachedFile : FileAbstraction
    {
        byte[] file;

        bool complete = false;

        public FileAbstraction_CachedFile(string filePath)
        {
            Logging.LogInternal("Opening raw file " + filePath);
            try
            {
                var stream = File.OpenRead( filePath );
                file = new byte[stream.Length];
                stream.BeginRead( file, 0, ( int )stream.Length, ( result ) =>
                {
                    stream.EndRead( result );
                    stream.Close();
                    // Set from the read callback, which may run on another thread.
                    complete = true;
                }, null );
            }
            catch( System.Exception )
            {
                // Any open failure also counts as done, so pollers stop waiting; the buffer is
                // then null.
                complete = true;
            }
        }

        public override bool IsDone()
        {
            return complete;
        }

        protected override byte[] GetBytes()
        {
            return file;
        }
    }
}
