/*
 * Keeps a persistent key-value history of play statistics in a JSON file under the asset cache
 * path, and exposes it through properties along with live device and environment facts. The
 * constructor loads the file or starts empty, then runs StartupValueCollection. That step records
 * first-play times, bumps the session number after a gap and resets per-session counters. Update
 * is meant to run every frame: it refreshes the stored current timestamp, advances the play-time
 * counter, polls the location request and saves every 30 unscaled seconds, while Shutdown saves
 * once more. Reads and writes go through jsonConfig via SetOnce, SetOrCreate,
 * SetOnceForSecondaryValue and GetOrDefault.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using WeldaTix.MiniJSON;
using WeldaTix.Internal;

namespace WeldaTix.Analytics.Internal
{
    internal class DataCollection
    {
        /// <summary>
        /// These are keys into jsonConfig and so into the saved file; renaming one leaves values
        /// stored by earlier runs under the old key.
        /// </summary>
        private const string Key_SessionKey = "sessionID";
        private const string Key_SessionStartTime = "sessionStartTime";
        private const string Key_LastSessionStartTime = "lastSessionStartTime";
        private const string Key_CurrentTimestamp = "currentTimestamp";
        private const string Key_FirstPlayEverTimestamp = "firstPlayEver";
        private const string Key_UserID = "userID";
        private const string Key_FirstPlayThisApplicationVersionTime = "firstPlayThisVersionTime";
        private const string Key_FirstPlayThisMetagameVersionTime = "firstPlayThisMetagameVersionTime";
        private const string Key_FirstPlayAfterReactivation = "firstPlayAfterReactivate";
        private const string Key_PreviousMetagameVersion = "previousMetagameVersion";
        private const string Key_TotalNumberOfEvents = "totalNumberOfEvents";
        private const string Key_TotalSeconds = "totalSecondsInGame";
        /// <summary>
        /// Seconds left until the next periodic save; it starts at the full interval, and the
        /// constructor zeroes it on a first install so the first Update writes the file at once.
        /// </summary>
        private float writeTimeout = DiskWriteTimeout;
        private const float DiskWriteTimeout = 30;

        /// <summary>
        /// Whole persisted state; values loaded from the file come from Json.Deserialize, so
        /// GetOrDefault casts them back to the requested type.
        /// </summary>
        public Dictionary<string,object> jsonConfig;

        //Current Location
        string currentLocation;

        /// <summary>
        /// Single location request per instance, created on the first UpdateLocation call and not
        /// replaced afterwards.
        /// </summary>
        WWW locationRequest;

        string GetFileName()
        {
            // The file name is appended without a separator, so this relies on CachePath ending in
            // one.
            return AssetManager.CachePath + "analytics_persistent.json";
        }

        void WriteFile()
        {
            FileStream stream = null;
            try
            { //create a file to save values to
                // FileMode.Create truncates any existing file, so each save replaces the whole
                // history with the current jsonConfig.
                stream = File.Open(GetFileName(), FileMode.Create);
                string jsonData = Json.Serialize(jsonConfig);
                // ASCII is used here and when loading in the constructor, so the bytes are read
                // back with the same encoding they were written in.
                byte[] historyData = Encoding.ASCII.GetBytes(jsonData);
                stream.Write(historyData, 0, historyData.Length);
            }
            catch (IOException e)
            { Logging.LogErrorInternal("Failed to save Analytics history file. IOException:" + e); }

            // Closed after the try so that an IOException during the write still releases the
            // file.
            if (stream != null)
            { stream.Close(); }
        }

        public void Shutdown()
        {
            // Final save so values changed since the last periodic write are kept.
            WriteFile();
        }

        void UpdateLocation()
        {
            // The first call starts the request; later calls only read it, so one request is made
            // per instance.
            if (locationRequest == null)
            {
                locationRequest = new WWW("http://freegeoip.net/json/");
            }
            else if (locationRequest.isDone == true)
            {
                // Runs on every call once the request is done, reparsing the same text; a body
                // that is not an object or lacks country_code leaves currentLocation unchanged,
                // which is null if it was never set.
                Dictionary<string, object> deserializedResult = Json.Deserialize(locationRequest.text) as Dictionary<string, object>;

                if (deserializedResult != null && deserializedResult.ContainsKey("country_code"))
                {
                    currentLocation = deserializedResult["country_code"] as string;
                }
            }
            //Else it's currently running, or we failed
        }
            

        public void Update()
        {
            // Unscaled time keeps the 30-second save interval independent of Time.timeScale, for
            // example while the game is paused at scale 0.
            writeTimeout -= Time.unscaledDeltaTime;
            if (writeTimeout <= 0)
            {
                writeTimeout = DiskWriteTimeout;
                WriteFile();
            }

            //set the timestamp.
            SetOrCreate(Key_CurrentTimestamp,CurrentTimestamp);

            //Update the current location
            UpdateLocation();

            // Adds one second of play only the first time Update runs within a given whole-second
            // timestamp. Frames at 1000, 1000, 1000 and 1001 raise the total by 2, because the
            // stored _value of 1000 matches on the repeated frames. Time while Update is not
            // running is not counted.
            SetOnceForSecondaryValue(Key_TotalSeconds,CurrentTimestamp,GetOrDefault<long>(Key_TotalSeconds,0)+1);

        }

        /// <summary>
        /// Order matters: the stored current timestamp is read before the last SetOrCreate overwrites
        /// it, so the gap since the previous run can be measured.
        /// </summary>
        public void StartupValueCollection()
        {


            // SetOnce keeps the timestamp from the very first run from then on.
            SetOnce<long>(Key_FirstPlayEverTimestamp,CurrentTimestamp);
            // Restamps whenever Application.version differs from the version saved beside it,
            // giving the first play time of each app version.
            SetOnceForSecondaryValue(Key_FirstPlayThisApplicationVersionTime,GameVersion,CurrentTimestamp);
            SetOnceForSecondaryValue(Key_FirstPlayThisMetagameVersionTime,MetagameVersion,CurrentTimestamp);
            // Worked example: a saved _value of 3 with current version 4 stores 3 as the previous
            // version and 4 as the new _value. On a first run the previous version becomes 0.
            // GetSecondaryValueFor is evaluated before the call, so it reads the old version
            // before it is overwritten.
            SetOnceForSecondaryValue(Key_PreviousMetagameVersion,MetagameVersion,GetSecondaryValueFor<long>(Key_PreviousMetagameVersion,0));
            // Seeds the first session as 0; later sessions are counted by the increment below.
            SetOnce<long>(Key_SessionKey,0); 
            // Random user id, created on the first run and kept in the file after that.
            SetOnce<string>(Key_UserID,Guid.NewGuid().ToString());

            //We should use the cached time from the previous run so we can calculate the time since our last run.
            long secondsSinceLastUpdate = CurrentTimestamp - GetOrDefault<long>(Key_CurrentTimestamp,CurrentTimestamp);

            //If it's been more than 5 minutes since the last update, we consider the older one to be the end of the session.
            if (secondsSinceLastUpdate > 5 * 60)
            {
                // Worked example: a stored timestamp of 1000 and a current time of 1400 give a
                // 400-second gap, above 300, so session 0 becomes 1. On a first run there is no
                // stored timestamp, so the gap is 0 and the seeded 0 stays.
                SetOrCreate(Key_SessionKey,GetOrDefault<long>(Key_SessionKey,-1)+1);
                // Keeps the start of the previous session before it may be overwritten below.
                SetOrCreate(Key_LastSessionStartTime, GetOrDefault<long>(Key_SessionStartTime,0));
            }

            // Only writes on a first run; later session starts are handled by the next line.
            SetOnce<long>(Key_SessionStartTime,CurrentTimestamp);
            // Restamps the session start when the saved session number differs from SessionCount,
            // so it moves only when the counter above was bumped.
            SetOnceForSecondaryValue(Key_SessionStartTime,SessionCount,CurrentTimestamp);

            //if it's been more than 7 days, we should count that as a resurrection.
            if (secondsSinceLastUpdate > (24*3600*7))
            {
                // Marks the return time after a gap of more than 604800 seconds; such a gap also
                // started a new session above.
                SetOrCreate(Key_FirstPlayAfterReactivation,CurrentTimestamp);
            }

            // From here on, Update keeps this value current every frame, so the next launch sees
            // the last frame's time.
            SetOrCreate<long>(Key_CurrentTimestamp,CurrentTimestamp);

            // Resets the event counter to 0 whenever the session number changes; EventSubmitted
            // counts up within the session.
            SetOnceForSecondaryValue(Key_TotalNumberOfEvents,SessionCount,0L);

            // Play time starts at 0 on the first run only; Update advances it from there.
            SetOnce(Key_TotalSeconds,0L);
        }


        public void EventSubmitted()
        {
            // Reads through GetOrDefault, so a missing key counts from 0 and the first event
            // stores 1.
            SetOrCreate(Key_TotalNumberOfEvents,GetOrDefault<long>(Key_TotalNumberOfEvents,0)+1);
        }

        public long SessionCount
        {
            // Returns -1 only if the key is absent; the constructor seeds it, so the value is
            // normally 0 or more.
            get{return GetOrDefault<long>(Key_SessionKey,-1);}
        }

        public long? FirstPlayOfApplicationVersion
        {
            get{return GetOrDefault<long?>(Key_FirstPlayThisApplicationVersionTime,null);}
        }

        public long? FirstPlayTimestamp
        {
            get{return GetOrDefault<long?>(Key_FirstPlayEverTimestamp,null);}
        }

        public long? FirstPlayOfMetagameVersion
        {
            get{return GetOrDefault<long?>(Key_FirstPlayThisMetagameVersionTime,null );} 
        }

        public long? SessionStartTime
        {
            get{return GetOrDefault<long?>(Key_SessionStartTime,null);}
        }

        public long? FirstPlayAfterReactivation
        {
            get{return GetOrDefault<long?>(Key_FirstPlayAfterReactivation,null);}
        }

        public long? LastSessionStartTime
        {
            get{return GetOrDefault<long?>(Key_LastSessionStartTime,null);}
        }

        public long? LastCurrentMetagameVersion
        {
            get{return GetOrDefault<long?>(Key_PreviousMetagameVersion,null);}
        }

        public long? TotalNumberOfEvents
        {
            get{return GetOrDefault<long?>(Key_TotalNumberOfEvents,null);}
        }

        public long? CurrentTotalSeconds
        {
            // A missing key reads as -1 rather than null, unlike the neighbouring properties.
            get{ return GetOrDefault<long>(Key_TotalSeconds,-1);}
        }


        public DataCollection()
        {

            FileStream stream = null;
            try
            {
                // FileMode.Open throws FileNotFoundException when no history exists, which is
                // handled below as a first install.
                stream = File.Open (GetFileName (), FileMode.Open);

                byte[] data = new byte[stream.Length];

                stream.Read (data, 0, (int)stream.Length);

                // A file that parses to something other than an object, such as an empty one,
                // starts an empty history.
                jsonConfig = (Json.Deserialize (Encoding.ASCII.GetString (data, 0, (int)stream.Length))) as Dictionary<string,object> ?? new Dictionary<string, object> ();
            }
            catch (FileNotFoundException fnfe)
            {
                Logging.LogInternal ("FileNotFoundException thrown trying to find file: " + GetFileName () + "/" + fnfe.FileName + ". Assuming first install.");
                jsonConfig = new Dictionary<string, object> ();
                // A zero timeout makes the first Update save the new history right away.
                writeTimeout = 0;
            }
            catch (Exception e)
            {
                Logging.LogErrorInternal ("Exception occurred trying to open and read " + GetFileName () + ": " + e);
                // Other failures also start empty but keep the normal 30-second delay before the
                // first save, which then replaces the unreadable file.
                jsonConfig = new Dictionary<string, object> ();
            }

            if (stream != null)
            {
                stream.Dispose ();
            }

            // Runs after every outcome above, so startup values exist even after a failed load.
            StartupValueCollection ();
        }

        //data tracking
        public void SetOnce<T>(string keyName, T value)
        {
            // Existing keys are left untouched, whatever type of value they hold.
            if (jsonConfig.ContainsKey (keyName) == false)
            {
                jsonConfig.Add (keyName, value);
            }
        }
        /// <summary>
        /// Secondary values live under keyName + "_value", beside the main key.
        /// </summary>
        public T GetSecondaryValueFor<T>(string keyName, T defaultValue)
        {
            return GetOrDefault<T> (keyName + "_value", defaultValue);
        }

        public void SetOnceForSecondaryValue<T,V>(string keyName, V metaData, T valueToSet)
        {
            // Writes both keys when either one is missing or the stored metadata differs. Equals
            // compares boxed values, so a long 4 matches only another long 4, not an int 4.
            if (jsonConfig.ContainsKey (keyName) == false || jsonConfig.ContainsKey (keyName + "_value") == false ||
            jsonConfig[keyName + "_value"].Equals(metaData) == false)
            {
                SetOrCreate (keyName, valueToSet); 
                SetOrCreate (keyName + "_value", metaData);
            }
        }

        public void SetOrCreate<T>(string keyName, T value)
        {
            if (jsonConfig.ContainsKey(keyName)==false)
            {
                jsonConfig.Add(keyName, value);
            }
            else
            {
                jsonConfig[keyName]=value;
            }
        }

        public T GetOrDefault<T>(string keyName, T defaultVal)
        {
            try
            {
                // A stored value of the wrong type throws on the cast and is caught below, so the
                // caller gets defaultVal instead of an exception.
                return jsonConfig.ContainsKey(keyName)?(T)(jsonConfig[keyName]):defaultVal;
            }
            catch(Exception e)
            {
                Logging.LogErrorInternal("Failed to get persistent value for key:"+keyName+" exception: "+e);
            }
            return defaultVal;
        }
            
        public long CurrentTimestamp
        {
            get { 
                
                // Unity does not auto update the timezone if it changes during gameplay.
                // We use DateTimeKind.UTC to resolve this.
                System.DateTime epochStart = new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                // Whole seconds since the Unix epoch in UTC, with fractions truncated: 90.7
                // seconds after the epoch gives 90.
                return (uint)(System.DateTime.UtcNow - epochStart).TotalSeconds;
             }
        }

        public long MetagameVersion
        {
            get { return AssetDeployment.GetDeploymentVersion(); }
        }

        public string GameVersion
        {
            get{return Application.version;}
        }
            
        public string CurrentPlatform
        {
            get
            {
                //There are far froo many platforms to exand.
                switch(Application.platform)
                {
                // These names feed the device.platform record; any platform not listed gives
                // "unknown".
                case RuntimePlatform.Android:return "android";
                case RuntimePlatform.IPhonePlayer:return "ios";
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.LinuxEditor: return "linux";
                case RuntimePlatform.WSAPlayerARM:
                case RuntimePlatform.WSAPlayerX64:
                case RuntimePlatform.WSAPlayerX86: return "windowsStore";
                case RuntimePlatform.OSXDashboardPlayer: return "osxDashboard";
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor: return  "osx";
                case RuntimePlatform.PS4: return "ps4";
                case RuntimePlatform.PSM: return "psm";
                case RuntimePlatform.PSP2: return "psp2";
                case RuntimePlatform.SamsungTVPlayer: return "samsungTV"; 
                case RuntimePlatform.TizenPlayer: return "tizen";
                case RuntimePlatform.tvOS: return "tvos";
                case RuntimePlatform.WebGLPlayer: return "webGL";
                case RuntimePlatform.WiiU: return "wiiU";
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer: return "windows";
                case RuntimePlatform.XboxOne: return "xboxone";
                default:return "unknown";
                }
            }
        }

        public string CurrentPlatformType
        {
            get
            {
                switch(Application.platform)
                {
                // Coarse platform class for the device.type record; any platform not listed gives
                // "unknown".
                case RuntimePlatform.IPhonePlayer:
                case RuntimePlatform.Android:
                case RuntimePlatform.WSAPlayerARM:
                case RuntimePlatform.WSAPlayerX64:
                case RuntimePlatform.WSAPlayerX86:
                case RuntimePlatform.TizenPlayer:
                    return "mobile";
                case RuntimePlatform.OSXDashboardPlayer:
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.LinuxEditor:
                    return "desktop";
                case RuntimePlatform.WebGLPlayer:
                    return "web";
                case RuntimePlatform.PS4:
                case RuntimePlatform.PSM:
                case RuntimePlatform.PSP2:
                case RuntimePlatform.XboxOne:
                case RuntimePlatform.WiiU:
                case RuntimePlatform.Switch:
                    return "console";
                case RuntimePlatform.SamsungTVPlayer:
                case RuntimePlatform.tvOS:    
                    return "tv";
                default:return "unknown";
                }
            }
        }

        public string CurrentLocation
        {
            get
            {
                return this.currentLocation;
            }
        }

        public string CurrentOS
        {
            get
            {
                return SystemInfo.operatingSystem;
            }
        }

        public string CurrentLanguage
        {
            get
            {
                // Two-letter ISO 639-1 code of the UI culture, for example "en".
                return System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            }
        }

        public string CurrentInternetStatus
        {
            get
            {
                // Any reachability value other than the three listed maps to "unknown".
                switch (Application.internetReachability)
                {
                case NetworkReachability.NotReachable: return "none";
                case NetworkReachability.ReachableViaCarrierDataNetwork: return "carrier";
                case NetworkReachability.ReachableViaLocalAreaNetwork: return "lan";
                default: return "unknown";
                }
            }
        }

        public string CurrentSDKVersion
        {
            get
            {
                return SDK.SDKVersion;
            }
        }

        static bool _currentTimeZoneExceptionThrown = false;

        public long? CurrentTimezone
        {
            get
            {
                try
                {
                    TimeSpan sinceUTCExact = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);
                    // Offset in whole seconds: UTC+05:30 gives 19800 and UTC-08:00 gives -28800.
                    long sinceUTC = (long)(sinceUTCExact.TotalSeconds);
                    return sinceUTC;
                }
                catch(Exception e)
                { 
                    // The flag is static, so the warning is logged once per process across all
                    // instances, while each failing call still returns null.
                    if (_currentTimeZoneExceptionThrown == false)
                    {
                        Logging.LogWarningInternal ("Exception thrown trying to get local time: " + e);
                        _currentTimeZoneExceptionThrown = true;
                    }
                }

                return null;
            }
        }

        public string UserID
        {
            // When the key is absent, a fresh GUID is made on each call; the constructor stores
            // one, so a stored id is normally returned.
            get{ return GetOrDefault(Key_UserID,Guid.NewGuid().ToString());}
        }

    }
}
