/*
 * Describes an asset available on the device, in the streaming assets package or in the cache, and
 * opens it lazily as an AssetObject kept until unloaded.
 */
using UnityEngine;

namespace WeldaTix.Internal
{
    internal class LocalAsset
    {
        /// <summary>
        /// Internal package file is for the pre packed WeldaTixCoreAssets. Otherwise package assets
        /// are made available under LocalPath within streaming assets
        /// </summary>
        bool _internalPackageFile = false;

        bool inPackage;
        string filePath;

        AssetObject assetObj;

        public LocalAsset( string filePath, bool inPackage, bool internalPackageFile = false )
        {
            this.filePath = filePath;
            this.inPackage = inPackage;

            this._internalPackageFile = internalPackageFile;
        }

        public AssetObject GetAsyncObject()
        {
            if ( assetObj == null )
            {
                
                // Internal package files are opened without the LocalPath folder; other package
                // files go under LocalPath, and the rest come from the cache, which yields a null
                // file if missing.
                if ( _internalPackageFile )
                {
                    assetObj = new AssetObject( AssetManager.OpenPackageFile( filePath, false ) );
                }

                else if ( inPackage )
                {
                    assetObj = new AssetObject( AssetManager.OpenPackageFile( filePath ) );
                }
                else
                    assetObj = new AssetObject( AssetManager.OpenCachedFile( filePath ) );
            }
            return assetObj;
        }

        public bool IsLoaded()
        {
            // True once GetAsyncObject has run, even if the file has not finished loading.
            return assetObj != null;
        }

        public void UnloadAsync( bool unloadAllObjects )
        {
            // Needs a prior GetAsyncObject; clearing the field makes the next GetAsyncObject open
            // the file again.
            assetObj.Unload( unloadAllObjects );
            assetObj = null;
        }
    }
}
