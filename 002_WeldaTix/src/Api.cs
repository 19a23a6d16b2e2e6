using UnityEngine;
using System;
using WeldaTix.Internal;
using System.Linq;

namespace WeldaTix
{
    /// <summary>
    /// Public methods and datatypes of WeldaTix
    /// </summary>
    public class Api
    {
        /// <summary>
        /// An enum used to represent status events. Sent to the delegate 
        /// passed in at WeldaTix.Api.SyncGameData
        /// </summary>
        public enum CallbackEvent
        {
            /// <summary>
            /// Error downloading, game is still usable
            /// </summary>
            DB_LOAD_FAILED,

            /// <summary>
            /// New database was downloaded, and is ready to use
            /// </summary>
            DB_READY,
        }

        /// <summary>
        /// The amount of logging output produced by the SDK
        /// </summary>
        public enum LoggingLevel
        {
            /// <summary>
            /// No logging output
            /// </summary>
            LOGGING_OFF = 0,

            /// <summary>
            /// Standard logging output
            /// </summary>
            LOGGING_ON = 1,

            /// <summary>
            /// Standard and verbose logging output
            /// </summary>
            LOGGING_VERBOSE = 2,
        }

        /// <summary>
        /// Optional GW SDK configuration data
        /// </summary>
        public class Configuration
        {
            /// <summary>
            /// Defines with the LoggingLevel enum.
            /// </summary>
            public LoggingLevel loggingLevel;
            /// <summary>
            /// Sets the deployment name, defaults to "main".
            /// </summary>
            public string deploymentName = "main";
            /// <summary>A delegate which takes an array of MetagameVersion and returns the version to be loaded</summary>
            public MetagameVersionSelectDelegate metagameVersionSelectDelegate = null;
            /// <summary>Allows background fetching assets if a new game manifest is available. Not yet supported.</summary>
            public bool enablePeriodicBackgroundDownloads = false;
        }

        /// <summary>
        /// A delegate used for a callback event. 
        /// </summary>
        public delegate void SyncGameDataCallback(CallbackEvent status);

        /// <summary>
        /// These messages are for callers that read data too early or pass a path that is too
        /// short.
        /// </summary>
        internal const string DatabaseNotReadyWarning = "Attempting to extract metagame data before the database is ready. Please call SyncGameData first and await the DB_READY event in your callback.";
        internal const string InvalidPropertyPath = "Extracting a metagame property requires a path containing at least 2 keys i.e. {entity key}, {property key}";
        internal const string InvalidEntityPath = "Extracting a metagame property requires a path containing at least 1 key";

        /// <summary>
        /// The delegate type that selects, from the available metagame versions, the version to be loaded.
        /// </summary>
        public delegate MetagameVersion MetagameVersionSelectDelegate(MetagameVersion[] avalableMetagameVersions);

        /// <summary>
        /// Public interface to the SyviDor SDK Initialise function. Call this first before making any other calls into the SDK.
        /// WeldaTix.Api.SyncGameData must be called and the completion callback executed before you can load or manipluate
        /// metagame data through the Metasheets interfaces.
        /// </summary>
        /// <param name="apiKey">The publicly exposed API key provided by the developer portal</param>
        /// <param name="appSecret">The semi-publicly exposed, semi-sensitive app secret provided by the developer portal</param>
        /// <param name="config">Configuration options, see WeldaTix.Api.Configuration class for defaults</param>
        public static void Initialise(string apiKey, string appSecret, Configuration config = null)
        {
            // Without a configuration, the defaults apply: logging off, the "main" deployment, the
            // default selector, and no background downloads.
            if (config == null)
            {
                config = new Configuration();
            }

            // Logging is set before initialising, so messages logged during start-up follow this
            // level.
            Logging._loggingLevel = config.loggingLevel;

            AssetDeployment.Initialise(apiKey, config.deploymentName, true, config.metagameVersionSelectDelegate, config.enablePeriodicBackgroundDownloads);
        }

        /// <summary>
        /// Syncs the game data from the syvidor service. First checks for
        /// a cached load of the manifest and metagame database. If neither present,
        /// downloads automatically along with any associated assets.
        /// </summary>
        /// <param name="statusCallback">Api.SyncGameDataCallback called when the SDK is ready to
        /// fetch metagame data (called from a MonoBehaviour and thus not threadsafe)</param>
        /// <param name="fallbackMetagamePath">Relative path to bundled metagame file</param>
        public static void SyncGameData(SyncGameDataCallback statusCallback, string fallbackMetagamePath = null)
        {
            AssetDeployment.SyncGameData(statusCallback, fallbackMetagamePath);
        }

        /// <summary>
        /// Load gameplay files without checking server.
        /// </summary>
        public static void LoadGameData(SyncGameDataCallback statusCallback, string metagamePath)
        {
            AssetDeployment.LoadGameData(statusCallback, metagamePath);
        }

        /// <summary>
        /// Reads an entity of the loaded metagame database by its key. Before the database is
        /// ready, or without a key, an empty entity is returned and a warning logged.
        /// </summary>
        public static MetagameEntity GetEntity(params string[] path)
        {
            Internal.MetagameVersion database = AssetDeployment.GetMetagameVersionDatabase();
            if (database == null)
            {
                Logging.LogWarning(DatabaseNotReadyWarning);
                return MetagameEntity.CreateEmptyEntity();
            }
            if (path == null || path.Length < 1)
            {
                Logging.LogWarning(InvalidEntityPath);
                return MetagameEntity.CreateEmptyEntity();
            }
            return database.GetEntity(path);
        }

        /// <summary>
        /// Submits a game event: its name becomes the event type, and data, if any, its custom
        /// records.
        /// </summary>
        public static void SendAnalyticsEvent(string eventName, System.Collections.Generic.Dictionary<string, object> data = null)
        {
            Singleton<Analytics.Analytics>.Instance.SubmitEvent(CustomAnalyticsEvent, null, eventName, data);
        }

        /// <summary>
        /// The entry in the analytics defaults that gives game events their records.
        /// </summary>
        internal const string CustomAnalyticsEvent = "gw_customEvent";
    }
}
