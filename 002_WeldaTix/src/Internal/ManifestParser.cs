/*
 * Drops everything up to and including the first newline before building a Manifest; with no
 * newline IndexOf gives -1, so the whole text is used.
 */
namespace WeldaTix.Internal
{
    /// <summary>
    /// Parses JSON into a manifest object
    /// </summary>
    internal class ManifestParser
    {
        public static Manifest Parse( string fileContents )
        {
            int dataStart = fileContents.IndexOf( '\n' ) + 1;

            var dataPart = fileContents.Substring( dataStart );
            Logging.LogInternal( "Manifest Data received (" + dataPart.Length + " characters)" );

            return new Manifest( dataPart );
        }
    }
}
