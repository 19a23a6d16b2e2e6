/*
 * Bundles the state of one asset deployment: its manifest and where it came from, the raw metagame
 * config text, the cached local assets, the version selector and the credentials. The config text
 * is parsed into a map of metagame versions only on first use through configMap, so constructing
 * the object does no parsing.
 */
using System.Collections.Generic;
using System;

namespace WeldaTix.Internal
{
    /// <summary>
    /// Holds all the key data used within an asset deployment
    /// </summary>
    [Serializable]
    internal class AssetDeploymentCoreProperties
    {
        public string manifestURL;
        public Manifest manifest;
        public string configContents;

        /// <summary>
        /// Parsed from configContents on demand; stays null until LoadMetagameDatabase or configMap
        /// runs.
        /// </summary>
        Dictionary<string, MetagameVersion> _metagameVersions;

        public Api.MetagameVersionSelectDelegate metagameVersionSelector;
        public MetagameVersion metagameVersion;

        public SerializeableDictionary<string, LocalAsset> localAssets;

        public bool _enablePeriodicBackgroundDownloads;

        public string apiKey;
        public string deployment;

        public void LoadMetagameDatabase ()
        {
            if ( _metagameVersions == null )
            {
                // We do this here as the delegates are not serialized and will cause issues if you try and serialize them
                Logging.LogInternal( "Loading metagame database" );

                Logging.LogInternal( "Metagame Data: " + configContents );
                // Runs at most once while the result is non-null; if the parser returns null, the
                // next call parses again.
                _metagameVersions = MetagameVersionParser.Parse( configContents );
            }
        }

        public Dictionary<string, MetagameVersion> configMap
        {
            get
            {
                // Loading here means callers can read the map right after construction without
                // calling LoadMetagameDatabase first.
                LoadMetagameDatabase();
                return _metagameVersions;
            }
        }

        public AssetDeploymentCoreProperties(string apiKey, string deployment, Manifest manifest, string remoteURL, string config, SerializeableDictionary<string, LocalAsset> localFiles,
            Api.MetagameVersionSelectDelegate versionSelector, bool enableBackgroundDownloads)
        {  
            this.manifest                   = manifest;
            this.configContents             = config;
            this.localAssets                = localFiles;
            this.manifestURL                = remoteURL;
            this.metagameVersionSelector    = versionSelector;
            this.apiKey                     = apiKey;
            this.deployment                 = deployment;

            _enablePeriodicBackgroundDownloads = enableBackgroundDownloads;
        }
    }
}
