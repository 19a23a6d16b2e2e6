/*
 * Holds the SDK version numbers and their dotted string, built once at type initialization, here
 * "0.0.4".
 */
namespace WeldaTix.Internal
{
    internal class SDK
    {
        public static int VersionMajor = 0;
        public static int VersionMinor = 0;
        public static int VersionRev = 4;

        public static string SDKVersion = VersionMajor + "." + VersionMinor + "." + VersionRev;
    }
}
