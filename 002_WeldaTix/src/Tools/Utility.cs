/*
 * Maps the running platform to the folder name used for asset bundles.
 */
using UnityEngine;

namespace WeldaTix.Tools
{
    internal class Utility
    {
        public const string AssetBundlesOutputPath = "AssetBundles";

        public static string GetPlatformName()
        {
            // Returns null on platforms not listed, such as the editor or Linux, so callers must
            // handle a missing name.
            return GetPlatformForAssetBundles(Application.platform);
        }

        private static string GetPlatformForAssetBundles(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case RuntimePlatform.WebGLPlayer:
                    return "WebGL";
                case RuntimePlatform.WindowsPlayer:
                    return "Windows";
                case RuntimePlatform.OSXPlayer:
                    // Only these five player platforms have names.
                    return "OSX";
                // Add more build targets for your own.
                default:
                    return null;
            }
        }
    }
}
