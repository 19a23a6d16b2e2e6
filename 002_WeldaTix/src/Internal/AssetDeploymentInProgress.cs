/*
 * Pairs a manifest entry with the RemoteAsset that fetches or loads it, so both travel together
 * while a deployment runs.
 */
namespace WeldaTix.Internal
{
    internal class AssetDeploymentInProgress
    {
        public ManifestAsset manifestAsset;
        public RemoteAsset assetDownload;

        public AssetDeploymentInProgress(ManifestAsset asset, RemoteAsset download)
        {
            this.manifestAsset = asset;
            this.assetDownload = download;
        }
    }

}
