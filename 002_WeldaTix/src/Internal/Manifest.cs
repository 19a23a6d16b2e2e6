/*
 * Models a deployment manifest: JsonUtility turns the JSON text into ManifestData, which becomes a
 * dictionary of ManifestAsset entries keyed by file name, plus the base URL, revision, project,
 * studio and API key. Parsing runs in the constructor and again whenever the asset list is read
 * while still null, so a manifest from CreateEmptyManifest holds only an API key. Asset URLs are
 * built by appending a file hash to the base URL.
 */
using System.Collections.Generic;

using UnityEngine;

namespace WeldaTix.Internal
{
    [System.Serializable]
    internal class ManifestDataFile
    {
        public string file;
        public string hash;
    }

    [System.Serializable]
    internal class ManifestData
    {
        /// <summary>
        /// Field names match the JSON keys, because JsonUtility maps by field name.
        /// </summary>
        public string base_url;
        public int manifest_revision;
        public string project_id;
        public string api_key;
        public string studio_id;
        public ManifestDataFile[] assets;
    }

    internal class ManifestAssetmap : SerializeableDictionary<string, ManifestAsset>
    {
        public ManifestAssetmap(List<Pair<string, ManifestAsset>> data) : base(data)
        {
        }
    }

    [System.Serializable]
    internal class Manifest
    {
        string _apiKey;
        string _studioID;
        string projectID;
        string baseURL;
        string fileContents;
        Dictionary<string, ManifestAsset> _assetList;
        int _version;

        public string StudioID
        {
            get
            {
                return _studioID;
            }
        }

        public string ApiKey
        {
            get
            {
                return _apiKey;
            }
        }

        public static Manifest CreateEmptyManifest ( string apiKey )
        {
            var manifest = new Manifest();
            manifest._apiKey = apiKey;

            return manifest;
        }

        private void BuildDictionary()
        {
            if( _assetList == null )
            {
                ManifestData manifest = JsonUtility.FromJson<ManifestData>( fileContents );

                if( manifest != null )
                {
                    baseURL = manifest.base_url;
                    Dictionary<string, ManifestAsset> assetList = new Dictionary<string, ManifestAsset>();

                    foreach( ManifestDataFile data in manifest.assets )
                    {
                        // Dictionary.Add throws on a duplicate file name, which aborts the whole
                        // parse.
                        assetList.Add( data.file, new ManifestAsset( data.file, data.hash ) );
                    }

                    // Values are copied only when parsing succeeds; if FromJson returns null every
                    // field stays unset and a later access parses again.
                    _assetList  = assetList;
                    _version    = manifest.manifest_revision;
                    projectID   = manifest.project_id;
                    _apiKey     = manifest.api_key;
                    _studioID   = manifest.studio_id;
                }
            }
        }

        Dictionary<string, ManifestAsset> assetList
        {
            get
            {
                BuildDictionary();
                return _assetList;
            }
        }

        public int version
        {
            get
            {
                BuildDictionary();
                return _version;
            }
        }

        public Manifest( string json )
        {
            fileContents = json;
            BuildDictionary();
        }

        private Manifest() { }

        public bool Contains( string fileName )
        {
            // The null check covers a manifest whose JSON never parsed; that case reports false.
            return assetList?.ContainsKey( fileName ) == true;
        }

        public List<ManifestAsset> GetAssetList()
        {
            if ( assetList != null )
            {
                // A new list is built on each call, so callers may change it without touching the
                // manifest.
                return new List<ManifestAsset>( assetList.Values );
            }
            return new List<ManifestAsset> ();
        }

        public string GetFileURL( ManifestAsset asset )
        {
            // Plain concatenation: base_url "files/" and hash "ab12" give "files/ab12", so any
            // separator must already end base_url.
            return baseURL + asset.fileHash;
        }

        public string GetProjectID()
        {
            return projectID;
        }
    }

    [System.Serializable]
    internal class ManifestAsset
    {
        public string fileName;
        public string fileHash;

        public ManifestAsset( string fileName, string fileHash )
        {
            this.fileName = fileName;
            this.fileHash = fileHash;
        }
    }
}
