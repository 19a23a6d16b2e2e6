using System.Collections;
using WeldaTix.Internal;

namespace WeldaTix
{
    /// <summary>
    /// The static entry points that Api calls, and the end of a sync.
    /// </summary>
    internal partial class AssetDeployment
    {
        public static void Initialise(string apiKey, string deploymentName, bool broadcastConfigUpdate, Api.MetagameVersionSelectDelegate versionSelector, bool enableBackgroundDownloads)
        {
            Singleton<AssetDeployment>.Instance.Initialise_Internal(apiKey, deploymentName, broadcastConfigUpdate, versionSelector, enableBackgroundDownloads);
        }

        /// <summary>
        /// Records the request and sets the sync loop's counter past its period, so the loop's next
        /// pass checks the manifest at once.
        /// </summary>
        public static void SyncGameData(Api.SyncGameDataCallback statusCallback, string fallbackMetagamePath)
        {
            AssetDeployment deployment = Singleton<AssetDeployment>.Instance;
            deployment._syncRequest = new SyncRequest
            {
                _pendingStatusCallback = statusCallback,
                _pendingDataSync = true,
                _fallbackPath = fallbackMetagamePath
            };
            deployment._syncTimeOutSeconds = _syncPeriodSeconds + 1;
        }

        /// <summary>
        /// Loads a bundled metagame file (relative to the streaming assets) as the live database,
        /// without asking the server.
        /// </summary>
        public static void LoadGameData(Api.SyncGameDataCallback statusCallback, string metagamePath)
        {
            AssetDeployment deployment = Singleton<AssetDeployment>.Instance;
            deployment.StartCoroutine(deployment.LoadGameDataCoroutine(statusCallback, metagamePath));
        }

        private IEnumerator LoadGameDataCoroutine(Api.SyncGameDataCallback statusCallback, string metagamePath)
        {
            AssetObject loadedDBAsset = new LocalAsset(metagamePath, true).GetAsyncObject();
            yield return loadedDBAsset;

            // text decodes the file on each read, so it is read once.
            string metagameText = loadedDBAsset.text;
            bool loaded = false;
            if (coreProperties != null && !string.IsNullOrEmpty(metagameText))
            {
                var properties = new AssetDeploymentCoreProperties(coreProperties.apiKey,
                    coreProperties.deployment,
                    coreProperties.manifest,
                    coreProperties.manifestURL,
                    metagameText,
                    coreProperties.localAssets,
                    coreProperties.metagameVersionSelector,
                    coreProperties._enablePeriodicBackgroundDownloads);
                if (properties.configMap != null)
                {
                    coreProperties = properties;
                    ReloadMetagameVersion();
                    loaded = true;
                }
            }
            if (!loaded)
            {
                Logging.LogError("Metagame database file " + metagamePath + " is missing or invalid");
            }

            if (statusCallback != null)
            {
                statusCallback(loaded ? Api.CallbackEvent.DB_READY : Api.CallbackEvent.DB_LOAD_FAILED);
            }
        }

        /// <summary>
        /// The selected version of the live metagame database, or null before one is loaded.
        /// </summary>
        public static Internal.MetagameVersion GetMetagameVersionDatabase()
        {
            return Singleton<AssetDeployment>.Instance.GetMetagameVersion();
        }

        /// <summary>
        /// Ends a sync: a ready update goes live, then the pending callback hears the outcome.
        /// </summary>
        private void SyncComplete(bool success)
        {
            if (success && UpdateReadyToSwitch())
            {
                SwitchToUpdate();
            }

            Api.SyncGameDataCallback callback = _syncRequest != null ? _syncRequest._pendingStatusCallback : null;
            _syncRequest = null;

            if (callback != null)
            {
                callback(success ? Api.CallbackEvent.DB_READY : Api.CallbackEvent.DB_LOAD_FAILED);
            }
        }
    }
}
