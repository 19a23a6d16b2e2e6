using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using System.IO;
using WeldaTix.Internal;

namespace WeldaTix
{
    /// <summary>
    /// Interface for loading an asynchronous asset either via a bundle located on a device
    /// or via a bundle downloaded from the internet
    /// </summary>
    internal class AssetObject : IEnumerator
    {
        /// <summary>
        /// Unloads an assetbundle and destroys all associated objects
        /// </summary>
        /// <param name="unloadAllLoadedObjects">Whether or not to unload assets which have been instantiated referencing this bundle</param>
        public void Unload(bool unloadAllLoadedObjects)
        {
            // Guards an asset whose bundle was never loaded through assetBundle.
            if (bundle != null)
            {
                bundle.Unload(unloadAllLoadedObjects);
            }
        }

        private bool CheckLoaded()
        {
            // True once the underlying file reports no further steps. Each check advances the
            // file, so calling it before the load has finished also drives the load.
            return !file.MoveNext();
        }

        /// <summary>
        /// If this asset is a text file, returns the file contents as a string
        /// </summary>
        public string text
        {
            get
            {
                // Returns null while the file is still loading or when no bytes were read, so
                // callers should yield on this object before reading.
                if (CheckLoaded() && file.bytes != null)
                {
                    return System.Text.Encoding.UTF8.GetString(file.bytes);
                }
                return null;
            }
        }
        private AssetBundle bundle;

        /// <summary>
        /// If this asset is an asset bundle, loads it from the file contents
        /// </summary>
        public AssetBundle assetBundle
        {
            get
            {
                // The bundle is built from the bytes on the first access and kept for Unload.
                if (CheckLoaded() && file.bytes != null)
                {
                    return bundle ?? (bundle = AssetBundle.LoadFromMemory(this.file.bytes));
                }
                return null;
            }
        }

        public AssetObject(FileAbstraction file)
        {
            this.file = file;
        }

        private FileAbstraction file;

        /// <summary>
        /// Private implementation of IEnumerator
        /// </summary>
        public object Current
        {
            // Yielding this object only waits for the load to finish; it produces no values.
            get { return null; }
        }

        /// <summary>
        /// Private implementation of IEnumerator
        /// </summary>
        public bool MoveNext()
        {
            return file.MoveNext();
        }

        /// <summary>
        /// Private implementation of IEnumerator
        /// </summary>
        public void Reset()
        {
            // Reset is not supported, so a finished load cannot be replayed through this
            // enumerator.
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// Interface for tracking an asynchronous update of a deployment
    /// </summary>
    internal class UpdateSpooler : IEnumerator
    {
        /// <summary>
        /// Holds finished downloads whose data was not corrupt. Progress is measured against this
        /// list, and the caller swaps these assets in.
        /// </summary>
        private List<AssetDeploymentInProgress> complete = new List<AssetDeploymentInProgress>();
        private readonly List<AssetDeploymentInProgress> inProgress = new List<AssetDeploymentInProgress>();
        private readonly Queue<ManifestAsset> remainingRequests = new Queue<ManifestAsset>();
        private readonly List<AssetDeploymentInProgress> failedRequests = new List<AssetDeploymentInProgress>();
        /// <summary>
        /// At most this many transfers from the server run at once; loads from local disk do not
        /// count against this limit.
        /// </summary>
        private readonly int concurrentWebOps = 4;
        private Manifest manifest;
        private float progress = 0.0f;

        /// <summary>
        /// Private MoveNext implementation
        /// </summary>
        public object Current
        {
            get { return null; }
        }

        /// <summary>
        /// Private MoveNext implementation
        /// </summary>
        public bool MoveNext()
        {
            return Process();
        }

        /// <summary>
        /// Private MoveNext implementation
        /// </summary>
        public void Reset()
        {
            throw new System.NotSupportedException();
        }

        public UpdateSpooler(List<ManifestAsset> assetList, Manifest manifest)
        {
            foreach (var request in assetList)
            {
                remainingRequests.Enqueue(request);
            }

            this.manifest = manifest;
        }

        /// <summary>
        /// Returns a list of the assets which have finished downloading or loading.
        /// </summary>
        public List<AssetDeploymentInProgress> GetAssetList()
        {
            return complete;
        }

        /// <summary>
        /// Returns a normalized float representation of
        /// how far through the update process we are (0-1.0)
        /// </summary>
        public float GetProgress()
        {
            return progress;
        }

        /// <summary>
        /// Returns a boolean which determines if, at any point during download or loading of any asset,
        /// we had failure in one of the components we needed to download.
        /// </summary>
        public bool DownloadFailed()
        {
            return (failedRequests.Count != 0);
        }

        private bool Process()
        {
            // The loop runs backwards so that RemoveAt does not shift entries that have not been
            // visited yet.
            for (int i = inProgress.Count - 1; i >= 0; i--)
            {
                AssetDeploymentInProgress asset = inProgress[i];
                bool downloadStillInProgress = asset.assetDownload.Update();

                if (!downloadStillInProgress)
                {
                    inProgress.RemoveAt(i);

                    if (asset.assetDownload.IsCorrupt())
                    {
                        // A corrupt cached copy gets one forced download. If the forced copy is
                        // also corrupt, the asset goes on the failed list so it cannot retry
                        // forever.
                        if (!asset.assetDownload.IsForceDownloaded())
                        {
                            Logging.Log("Local copy corrupt, redownloading " + asset.manifestAsset.fileName);
                            // The replacement is added to inProgress directly, so it skips the
                            // queue and the concurrency slot check for this pass.
                            inProgress.Add(new AssetDeploymentInProgress(asset.manifestAsset, AssetManager.DownloadOrCached(asset.manifestAsset.fileName, manifest.GetFileURL(asset.manifestAsset), asset.manifestAsset.fileHash, true)));
                        }
                        else
                        {
                            Logging.Log("Failed to process file " + asset.manifestAsset.fileName);
                            failedRequests.Add(asset);
                        }
                    }
                    else
                    {
                        complete.Add(asset);
                    }
                }
            }

            // Counts only server transfers, so local loads can run alongside four downloads.
            int numToStart = concurrentWebOps - NumNetOps();

            // The pre-decrement starts exactly numToStart new requests. If no slots are free, the
            // value is zero or below and nothing starts; for example, 4 - 1 = 3 starts three.
            while (remainingRequests.Count != 0 && (--numToStart) >= 0)
            {
                var assetToDownload = remainingRequests.Dequeue();
                var fileDownload = AssetManager.DownloadOrCached(assetToDownload.fileName, manifest.GetFileURL(assetToDownload), assetToDownload.fileHash);

                inProgress.Add(new AssetDeploymentInProgress(assetToDownload, fileDownload));
                //only output special logging for metagame db
                if (fileDownload.IsLocalFile())
                {
                    Logging.LogInternal("Loading " + assetToDownload.fileName + "(" + assetToDownload.fileHash + ") from disk.");
                    if (assetToDownload.fileName == "catalyst://metagame") { Logging.LogVerbose("Loading cached metagame database file"); }
                }
                else
                {
                    Logging.LogInternal("Downloading " + assetToDownload.fileName + " (" + assetToDownload.fileHash + ") from file server.");
                    if (assetToDownload.fileName == "catalyst://metagame") { Logging.LogVerbose("Downloading updated metagame database..."); }
                }
            }

            int numComplete = complete.Count;
            // Dividing by the manifest's full asset count gives the fraction done, for example 3
            // of 12 is 0.25. An empty manifest divides by zero and gives NaN.
            int totalAssets = manifest.GetAssetList().Count;


            progress = (float)numComplete / (float)totalAssets;

            // The spooler keeps running while any request is queued or active. Failed requests
            // drop out of both lists, so a failure still ends the run.
            return inProgress.Count > 0 || remainingRequests.Count > 0;
        }

        private int NumNetOps()
        {
            int count = 0;
            foreach (var asset in inProgress)
            {
                if (!asset.assetDownload.IsLocalFile())
                {
                    count++;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// Interface for downloading and asynchronously updating deployment assets
    /// </summary>
    [Serializable]
    internal partial class AssetDeployment : Singleton<AssetDeployment>
    {
        private AssetDeploymentCoreProperties fullDeploymentUpdate;
        private AssetDeploymentCoreProperties coreProperties = null;
        bool updateAvailable = false;

        void OnEnable()
        {
            // Each enable restarts the sync loop with no pending update. Any update that was half
            // prepared is discarded.
            updateAvailable = false;
            _syncGameDataCoroutineEnumerator = SyncGameDataCoroutine();
            StartCoroutine(_syncGameDataCoroutineEnumerator);
            fullDeploymentUpdate = null;
        }

        /// <summary>
        /// Returns the APIKey associated with the current deployment
        /// </summary>
        public string GetAPIKey()
        {
            // Returns an empty string before Initialise has set up the core properties.
            if (coreProperties == null) { return ""; }

            return coreProperties.apiKey;
        }

        public static string ManifestUpdateFilename(string apikey, string deployment)
        {
            // Only the part of the key before the first ':' names cache files, so keys that differ
            // only after the colon share the same cached manifest.
            return apikey.Split(':')[0] + "_" + deployment + "_manifest_update";
        }
        public static string ManifestFilename(string apikey, string deployment)
        {
            return apikey.Split(':')[0] + "_" + deployment + "_manifest";
        }


        public class SyncRequest
        {
            public Api.SyncGameDataCallback _pendingStatusCallback = null;
            public bool _pendingDataSync = false;
            public string _fallbackPath = null;
        }

        private SyncRequest _syncRequest = null;

        /// <summary>
        /// The manifest is checked about once every ten-plus seconds; each loop step waits one real
        /// second.
        /// </summary>
        private const int _syncPeriodSeconds = 10;
        private int _syncTimeOutSeconds;

        private IEnumerator DownloadManifestAssets()
        {
            bool metagameSyncSuccess = true;


            Logging.LogInternal("Starting asset downloads...");

            // Parses the manifest text that the sync loop stored when it saw the newer version.
            Manifest manifest = ManifestParser.Parse(latestRemoteManifestContents);
            UpdateSpooler currentSpooler = new UpdateSpooler(manifest.GetAssetList(), manifest);
            // Yielding the spooler makes the coroutine step through Process once per frame until
            // every asset has finished or failed.
            yield return currentSpooler;

            //===========Spooler Complete=================
            if (!currentSpooler.DownloadFailed())
            {
                //Send event to archivist that we've successfully updated our assets.
                Singleton<Analytics.Analytics>.Instance.SubmitEvent("gw_downloadComplete");
                /////=====Success case========
                //Swap to the new assets
                List<Pair<string, LocalAsset>> assetList = new List<Pair<string, LocalAsset>>();
                foreach (var download in currentSpooler.GetAssetList())
                {
                    assetList.Add(new Pair<string, LocalAsset>(download.manifestAsset.fileName, download.assetDownload.GetLocalAsset()));
                }
                SerializeableDictionary<string, LocalAsset> newAssetList = new SerializeableDictionary<string, LocalAsset>(assetList);

                //Pull out the metagame config database asset and load it
                AssetObject loadedConfigAsset = null;
                if (newAssetList.ContainsKey("catalyst://metagame"))
                {
                    loadedConfigAsset = newAssetList["catalyst://metagame"].GetAsyncObject();
                    yield return loadedConfigAsset;
                }

                //If we didn't parse a config database correctly
                if (loadedConfigAsset == null || loadedConfigAsset.text == null || loadedConfigAsset.text.Length == 0)
                {
                    Logging.LogInternal("Metagame DB is missing from manifest or invalid.");
                    // Without a fallback path the sync fails, and the live database stays.
                    if (_syncRequest != null && _syncRequest._fallbackPath != null)
                    {
                        var fallbackAsset = new LocalAsset(_syncRequest._fallbackPath, true);
                        loadedConfigAsset = fallbackAsset.GetAsyncObject();
                        yield return loadedConfigAsset;
                        if (loadedConfigAsset.text == null || loadedConfigAsset.text.Length == 0)
                        {
                            Logging.LogError("Provided fallback metagame database file is missing or invalid");
                            metagameSyncSuccess = false;
                        }
                    }
                    else
                        metagameSyncSuccess = false;
                }

                //save temp manifest and load the metagame db
                File.WriteAllBytes(AssetManager.GetCachedPathForFile(ManifestUpdateFilename(coreProperties.apiKey, coreProperties.deployment)), Encoding.UTF8.GetBytes(latestRemoteManifestContents));
                if (metagameSyncSuccess)
                {
                    Logging.LogInternal("Update complete.");
                    fullDeploymentUpdate = new AssetDeploymentCoreProperties(coreProperties.apiKey,
                    coreProperties.deployment,
                    manifest,
                    coreProperties.manifestURL,
                    loadedConfigAsset.text,
                    newAssetList,
                    coreProperties.metagameVersionSelector,
                    coreProperties._enablePeriodicBackgroundDownloads);
                    // The database is loaded into the pending properties. coreProperties stays
                    // unchanged until SwitchToUpdate runs.
                    fullDeploymentUpdate.LoadMetagameDatabase();
                }

            }
            else
            {
                //====Failure Case=======
                Logging.LogWarningInternal("Failed to download manifest files.");
                //Send event to archivist that we failed to download our assets.
                Singleton<Analytics.Analytics>.Instance.SubmitEvent("gw_downloadFailed");
                //if there is a fallback specified, load it now so we can still use the metagame.
                if (_syncRequest != null && _syncRequest._fallbackPath != null)
                {
                    LocalAsset fallbackMetagameDB = new LocalAsset(_syncRequest._fallbackPath, true);

                    var loadedDBAsset = fallbackMetagameDB.GetAsyncObject();
                    yield return loadedDBAsset;
                    if (loadedDBAsset.text == null || loadedDBAsset.text.Length == 0)
                    {
                        Logging.LogError("Provided fallback metagame database file is missing or invalid");
                        metagameSyncSuccess = false;
                    }
                    if (metagameSyncSuccess)
                    {
                        //load the fall back database in case it's a different one from the cached one
                        Logging.LogInternal("Switching to new asset set and loading fallback database...");
                        // On failure the new manifest is paired with an empty asset table, so only
                        // the fallback database from this update can be used.
                        fullDeploymentUpdate = new AssetDeploymentCoreProperties(
                        coreProperties.apiKey,
                        coreProperties.deployment,
                        manifest,
                        coreProperties.manifestURL,
                        loadedDBAsset.text,
                        new SerializeableDictionary<string, LocalAsset>(new List<Pair<string, LocalAsset>>()),
                        coreProperties.metagameVersionSelector,
                        coreProperties._enablePeriodicBackgroundDownloads);
                        fullDeploymentUpdate.LoadMetagameDatabase();
                    }
                }
                else
                    metagameSyncSuccess = false;
            }

            // Reports the outcome to whatever requested the sync, whichever branch was taken.
            SyncComplete(metagameSyncSuccess);
        }

        /// <summary>
        /// Starts true, so once an update is detected it downloads without waiting for
        /// DownloadUpdate.
        /// </summary>
        private bool startUpdate = true;

        private string latestRemoteManifestContents = "";

        /// <summary>
        /// Gets local deployment version if there is one, -1 otherwise.
        /// </summary>
        public static int GetDeploymentVersion()
        {
            // Reads coreProperties without a null check, so calling this before initialisation
            // fails instead of returning -1.
            if (Singleton<AssetDeployment>.Instance.coreProperties.manifest != null)
            {
                return Singleton<AssetDeployment>.Instance.coreProperties.manifest.version;
            }

            return -1;
        }

        private void UpdateCachedManifest(string apiKey, string deployment)
        {
            //If there's no updated manifest in our cache, don't process. 
            var tempManifestFile = AssetManager.OpenCachedFile(ManifestUpdateFilename(apiKey, deployment));
            if (tempManifestFile != null)
            {
                // Busy-waits on the main thread until the cached read completes, so initialisation
                // blocks until then.
                while (!tempManifestFile.IsDone()) { }
                if (tempManifestFile.bytes != null)
                {
                    byte[] bytes = tempManifestFile.bytes;
                    // The temporary manifest is promoted only if it parses. A damaged temporary
                    // file is left where it is.
                    Manifest tempManifest = ManifestParser.Parse(Encoding.UTF8.GetString(bytes));
                    if (tempManifest != null)
                    {
                        //Move the new manifest into the cache
                        SwitchTempManifestToLive(apiKey, deployment);
                    }
                }


            }
        }


        /// <summary>
        /// Order matters here. A pending updated manifest is promoted first, then the live manifest
        /// is read, so a completed earlier download takes effect on the next start.
        /// </summary>
        private void Initialise_Internal(string apiKey, string deployment, bool broadcastConfigUpdate, WeldaTix.Api.MetagameVersionSelectDelegate versionSelector, bool enableBackgroundDownloads)
        {
            AssetManager.Init();

            Logging.Log("Initialising SyviDor SDK v" + SDK.SDKVersion);
            //Call this first so we can update the manifest if there are updates.
            UpdateCachedManifest(apiKey, deployment);


            Manifest currentManifest = null;
            //Load the manifest from cache by name then parse. If it fails to parse, we immediately issue a callback.
            var manifestFile = AssetManager.OpenCachedFile(ManifestFilename(apiKey, deployment));
            if (manifestFile != null)
            {
                while (!manifestFile.IsDone()) { }
                if (manifestFile.bytes != null)
                {
                    byte[] bytes = manifestFile.bytes;
                    currentManifest = ManifestParser.Parse(Encoding.UTF8.GetString(bytes));
                    if (currentManifest == null)
                    {
                        Logging.LogWarningInternal("Failed to parse manifest!");
                        // An unparseable cached manifest aborts initialisation, leaving
                        // coreProperties null and the SDK not set up.
                        return;
                    }
                }
            }
            AssetManager.LocalPath = "";

            List<Pair<string, LocalAsset>> assetList = new List<Pair<string, LocalAsset>>();

            var manifestToUse = currentManifest;

            if (manifestToUse == null)
            {
                // With no cached manifest, an empty one is used, so the asset table is empty until
                // a sync succeeds.
                manifestToUse = Manifest.CreateEmptyManifest(apiKey);
            }

            foreach (var asset in manifestToUse.GetAssetList())
            {
                // Cached assets are looked up by content hash, and callers look them up by
                // manifest file name.
                assetList.Add(new Pair<string, LocalAsset>(asset.fileName, new LocalAsset(asset.fileHash, false)));
            }

            SerializeableDictionary<string, LocalAsset> localAssets = new SerializeableDictionary<string, LocalAsset>(assetList);

            // This is never assigned, so the core properties always start with the "{}"
            // configuration.
            AssetObject configConfiguration = null;

            AssetObject loadedEventDefaultsAsset = null;
            LocalAsset analyticsEventDefaults = new LocalAsset("WeldaTix/analytics-event-defaults.json", false, true);
            loadedEventDefaultsAsset = analyticsEventDefaults.GetAsyncObject();
            // Polls the bundled defaults file with short sleeps on the calling thread until it has
            // loaded.
            while (loadedEventDefaultsAsset.MoveNext())
            {
                System.Threading.Thread.Sleep(5);
            }

            coreProperties = new AssetDeploymentCoreProperties(apiKey,
                                                               deployment,
                                                               manifestToUse,
                                                               ConstructManifestURL(apiKey, deployment),
                                                               configConfiguration != null ? configConfiguration.text : "{}",
                                                               localAssets,
                                                               versionSelector,
                                                               enableBackgroundDownloads);

            Analytics.Analytics.Init(apiKey, loadedEventDefaultsAsset != null ? loadedEventDefaultsAsset.text : "{}");

            Singleton<AssetDeployment>.Instance.ReloadMetagameVersion(broadcastConfigUpdate);
        }

        ~AssetDeployment()
        {
            Logging.LogInternal("AssetDeployment singleton destroyed");
        }

        /// <summary>
        /// Moves local temp manifest over current manifest if it exists
        /// </summary>
        private static void SwitchTempManifestToLive(string apiKey, string deployment)
        {
            string manifestFilePath = AssetManager.GetCachedPathForFile(ManifestFilename(apiKey, deployment));
            // A failed download that went on with the fallback database wrote no temporary
            // manifest, so the cached one stays live.
            if (!File.Exists(AssetManager.GetCachedPathForFile(ManifestUpdateFilename(apiKey, deployment))))
            {
                return;
            }
            if (File.Exists(manifestFilePath))
            {
                File.Delete(manifestFilePath);
            }

            File.Move(AssetManager.GetCachedPathForFile(ManifestUpdateFilename(apiKey, deployment)), manifestFilePath);
        }

        /// <summary>
        /// Returns a boolean which represents whether or not
        /// we are in the middle of replacing this oldDeployment with a 
        /// new update. Because the the update process is asynchronous there's quite a 
        /// few things which use this process and only need to know
        /// that it's currently in the middle of spooling things down one way or another
        /// </summary>
        public bool IsDownloadingUpdate()
        {
            // Non-null only while a downloaded update has been prepared but not yet switched to.
            return fullDeploymentUpdate != null;
        }

        /// <summary>
        /// Whether an update is available and waiting 
        /// to be switched to.
        /// </summary>
        public bool IsUpdateAvailable()
        {
            return updateAvailable;
        }

        /// <summary>
        /// Returns the static manifest URL we set from the deployment config
        /// </summary>
        private static string ConstructManifestURL(string apiKey, string deploymentName)
        {
            string manifestURL = "https://manifests.example/app-data/";

            manifestURL += apiKey;
            manifestURL += "/";
            manifestURL += deploymentName;
            manifestURL += "_manifest";

            return manifestURL;
        }

        /// <summary>
        /// Returns a boolean representing whether or not everything is downloaded 
        /// and loaded and ready to switch.
        /// </summary>
        /// <returns>if update ready to switch</returns>
        public bool UpdateReadyToSwitch()
        {
            // All three must hold: an update was detected, downloading is permitted, and its data
            // has been prepared.
            return updateAvailable && startUpdate && fullDeploymentUpdate != null;
        }

        /// <summary>
        /// Switches to the new deployment. Unloads previously loaded assets, loads
        /// new ones. Users of the previous version are expected to be listening to
        /// the OnConfigUpdate event.
        /// </summary>
        private void SwitchToUpdate(bool broadcastConfigUpdate = true)
        {
            if (!UpdateReadyToSwitch())
            {
                Logging.LogErrorInternal("Switch To Update requested but update is not ready to be switched to.");
                return;
            }

            // The pending properties become live before the temporary manifest is moved, so the
            // file on disk matches the live properties.
            coreProperties = fullDeploymentUpdate;
            fullDeploymentUpdate = null;
            updateAvailable = false;

            SwitchTempManifestToLive(coreProperties.apiKey, coreProperties.deployment);

            Singleton<AssetDeployment>.Instance.ReloadMetagameVersion(broadcastConfigUpdate);
        }

        /// <summary>
        /// Periodically checks whether there is an updated manifest file and, once a sync has been
        /// requested, downloads the assets it lists and loads its metagame database.
        /// </summary>
        /// <returns>An IEnumerator needed to execute this async operation</returns>
        private IEnumerator SyncGameDataCoroutine()
        {
            // Starting one above zero makes the first check happen without waiting a full period,
            // because the counter already exceeds the period after it is incremented.
            _syncTimeOutSeconds = _syncPeriodSeconds;
            while (true)
            {
                // Assets are downloaded only after a sync was requested and a new manifest was
                // seen, and never while a prepared update is still waiting.
                if (_syncRequest != null &&
                    updateAvailable &&
                    startUpdate &&
                    fullDeploymentUpdate == null)
                {
                    yield return DownloadManifestAssets();
                }

                if (!updateAvailable)
                {
                    if (coreProperties != null
                        && coreProperties._enablePeriodicBackgroundDownloads
                        && m_periodicDownloadsAllowed)
                    {
                        // The counter grows only when background downloads are enabled and
                        // allowed. Otherwise it stays put, so only the first check fires, unless
                        // something else resets the counter.
                        ++_syncTimeOutSeconds;
                    }

                    if (_syncTimeOutSeconds > _syncPeriodSeconds)
                    {
                        _syncTimeOutSeconds = 0;

                        //timestamp is used to work around caching issue with webservers.
                        DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                        // Appending the current seconds makes each request URL unique, so
                        // intermediate caches do not serve a stale manifest.
                        int timestamp = (int)((DateTime.UtcNow - epoch).TotalSeconds);
                        if (coreProperties != null)
                        {
                            WWW manifestFile = new WWW(coreProperties.manifestURL + "?dummy=" + timestamp);

                            yield return manifestFile;
                            if (manifestFile.error != null)
                            {
                                Logging.LogWarningInternal("Error downloading deployment manifest:" + manifestFile.error);
                            }
                            else
                                if (manifestFile.error == null && manifestFile.text != null && manifestFile.text.Length > 0)
                            {
                                // A remote manifest that does not parse is passed over, as a failed
                                // download is, and the loop goes on checking.
                                Manifest remoteManifest = null;
                                try
                                {
                                    remoteManifest = ManifestParser.Parse(manifestFile.text);
                                }
                                catch (Exception e)
                                {
                                    Logging.LogWarningInternal("Error parsing deployment manifest:" + e.Message);
                                }
                                bool isNewerThanCached = remoteManifest != null && remoteManifest.version > coreProperties.manifest.version;
                                // An explicit sync request accepts even a same-or-older manifest,
                                // so a requested sync proceeds to download any manifest that parses.
                                if (remoteManifest != null && (_syncRequest != null || isNewerThanCached))
                                {
                                    if (isNewerThanCached)
                                    {
                                        Logging.LogVerbose("Updated game data is now available");
                                    }

                                    updateAvailable = true;
                                    latestRemoteManifestContents = manifestFile.text;
                                    manifestFile.Dispose();
                                    // Continue skips the one-second wait, so the download starts
                                    // on the next loop pass.
                                    continue;
                                }
                            }
                            manifestFile.Dispose();
                        }
                        else
                        {
                            Logging.LogWarningInternal("Can't download manifest without core properties setup");
                        }
                    }
                }

                yield return new WaitForSecondsRealtime(1.0f);//Wait a second before next iteration
            }
        }

        public bool m_periodicDownloadsAllowed = false;

        private IEnumerator _syncGameDataCoroutineEnumerator = null;

        public void DownloadUpdate()
        {
            if (!IsUpdateAvailable())
            {
                Logging.Log("An update is not available to download.");
                return;
            }

            // Has no effect beyond re-enabling the flag, which already starts true.
            startUpdate = true;
        }

        /// <summary>
        /// Unloads an asset object by filename
        /// </summary>
        public void UnloadAsset(string filename)
        {
            // Like the other lookups here, this reads coreProperties without a null check and
            // fails if called before initialisation.
            if (coreProperties.localAssets.ContainsKey(filename))
            {
                if (coreProperties.localAssets[filename].IsLoaded())
                {
                    coreProperties.localAssets[filename].UnloadAsync(true);
                }
                else
                {
                    Logging.Log("Requested asset " + filename + " was not loaded.");
                }
            }
            else
            {
                Logging.Log("Requested asset " + filename + " does not exist.");
            }
        }

        /// <summary>
        /// Loads an asset into a valid asset bundle. Call in a StartCoroutine,
        /// yield return the asset, then pull out the object you want using .assetBundle.LoadAll.
        /// </summary>
        /// <param name="filename">Filename (located in a deployment manifest) to load</param>
        /// <returns>null if asset is not found, otherwise an IEnumerator</returns>
        public AssetObject LoadAssetAsync(string filename)
        {
            if (coreProperties.localAssets.ContainsKey(filename))
            {
                // Each call returns a new load handle over the same local asset.
                return coreProperties.localAssets[filename].GetAsyncObject();
            }
            else
            {
                Logging.Log(string.Format("Request asset {0} was not found in the manifest", filename));
            }

            return null;
        }

        /// <summary>
        /// Returns the currently selected metagame verion or root, else nil
        /// </summary>
        public Internal.MetagameVersion GetMetagameVersion()
        {
            if (coreProperties != null)
            {
                if (coreProperties.metagameVersion == null)
                {
                    // Loads the version lazily when no version has been chosen yet. If that still
                    // fails, the result stays null.
                    ReloadMetagameVersion(false);
                }
                return coreProperties.metagameVersion;
            }
            return null;
        }

        /// <summary>
        /// Returns the current manifest for this asset deployment
        /// </summary>
        internal Manifest GetManifest()
        {
            if (coreProperties != null)
            {
                return coreProperties.manifest;
            }
            return null;
        }

        /// <summary>
        /// Reload the metagame version by warping the config_map by the given or default
        /// selector to get a new version and then the appropriate metagame data
        /// </summary>
        public void ReloadMetagameVersion(bool broadcastConfigUpdate = true)
        {
            if (coreProperties != null)
            {
                var selector = coreProperties.metagameVersionSelector;

                if (selector == null)
                {
                    selector = DefaultConfigSelector.SelectFirst;
                }

                if (coreProperties.configMap != null)
                {
                    var values = coreProperties.configMap.Values;

                    // The dictionary's value order decides which entry is index 0, and index 0 is
                    // both the default choice and the fallback.
                    Internal.MetagameVersion[] config_array = new Internal.MetagameVersion[values.Count];
                    values.CopyTo(config_array, 0);

                    MetagameVersion[] available_versions = new MetagameVersion[values.Count];

                    for (int i = 0; i < values.Count; i++)
                    {
                        available_versions[i] = new MetagameVersion(config_array[i].name, config_array[i].id, config_array[i].revision);
                    }

                    MetagameVersion selected = null;

                    if (available_versions.Length > 0)
                    {
                        selected = selector(available_versions);
                        coreProperties.metagameVersion = null;

                        foreach (Internal.MetagameVersion candidate in config_array)
                        {
                            // Versions are matched by id alone; name and revision in the
                            // selector's result are ignored.
                            if (selected != null && selected.id == candidate.id)
                            {
                                coreProperties.metagameVersion = candidate;
                                break;
                            }
                        }

                        if (coreProperties.metagameVersion == null)
                        {
                            Logging.LogErrorInternal("Failed to find selected Metagame version!");
                            // When the selector returns null or an unknown id, the first available
                            // version is used so that data still loads.
                            coreProperties.metagameVersion = config_array[0];
                        }
                    }



                    if (coreProperties.metagameVersion != null)
                    {

                        Logging.LogVerbose("Loaded Metagame version:" + coreProperties.metagameVersion.GetName());
                    }
                    else
                    {
                        if (available_versions.Length == 0)
                        {
                            Logging.LogInternal("There are no available Metagame Versions to choose from");
                        }
                        //This shouldn't happen in practice; if it does, the version selector returned nothing.
                        else if (coreProperties.metagameVersionSelector != null && (selected == null))
                        {
                            Logging.LogWarning("Metagame version selector failed to return a metagame version");
                        }
                    }
                }
            }
        }
    }
}
