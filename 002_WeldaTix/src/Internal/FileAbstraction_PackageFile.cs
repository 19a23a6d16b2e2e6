using UnityEngine;

namespace WeldaTix.Internal
{
    /// <summary>
    /// Opens and gets a file in the local package ( i.e. the application streaming assets path )
    /// </summary>
    internal class FileAbstraction_PackageFile : FileAbstraction
    {
        /// <summary>
        /// Read through WWW because streaming assets inside an Android APK cannot be opened with
        /// File APIs.
        /// </summary>
        WWW file;

        public FileAbstraction_PackageFile(string filePath)
        {
            Logging.LogInternal("Opening package file " + filePath);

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
