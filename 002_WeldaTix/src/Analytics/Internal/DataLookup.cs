/*
 * Maps record names to values for analytics events and lists which records each event needs. The
 * constructor keeps the event configuration JSON and builds a DataCollection, which loads the
 * saved history and runs its startup bookkeeping. It then builds a table of lambdas that read from
 * that collection on every lookup. LookupBlocks gives an event's record names from the
 * configuration, and LookupRecord resolves each name from the table first, then from the caller's
 * extra parameters. Update and EventSubmitted pass straight through to the collection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WeldaTix.Internal;

//Json utilities
using WeldaTix.MiniJSON;

namespace WeldaTix.Analytics.Internal
{
    internal class DataLookup
    {
        public delegate object LookupRecordCB();

        string rawData;
        /// <summary>
        /// Maps each record name to a getter; the lambdas run at lookup time, so each value
        /// reflects the current state.
        /// </summary>
        Dictionary<string,LookupRecordCB> records;
        /// <summary>
        /// Maps each event name to its record names, taken from that event's "records" array in the
        /// configuration.
        /// </summary>
        Dictionary<string,List<string>> requiredEventBlocks;

        DataCollection dataBacking;

        List<string> ConvertObjectList(List<object> objects)
        {
            List<string> returnVal = new List<string>();

            foreach(object value in objects)
            {
                // Entries that are not strings become null rather than failing.
                returnVal.Add( value as string);
            }

            return returnVal;
        }


        void BuildData(string apiKey)
        {
            dataBacking = new DataCollection();

            requiredEventBlocks = new Dictionary<string, List<string>>();
            // The configuration must be a JSON object whose values are objects that each hold a
            // "records" array.
            foreach (KeyValuePair<string,object> kvp in Json.Deserialize(rawData) as Dictionary<string, object>)
            {
                string name  = kvp.Key;
                List<string> blocks =  ConvertObjectList((kvp.Value as Dictionary<string, object>)["records"] as List<object>);

                requiredEventBlocks.Add(name,blocks);
            }

            // Version strings are split into parts, so "1.4.2" becomes ["1","4","2"]; the apiKey
            // parameter is captured by its lambda and returned unchanged.
            records = new Dictionary<string, LookupRecordCB>()
            {
                {"id.user", ()=> dataBacking.UserID},
                {"id.session",()=> dataBacking.SessionCount},
                {"id.api",()=> apiKey},
                {"id.sku",()=> Application.identifier},
                {"id.event",()=> dataBacking.TotalNumberOfEvents},
                {"date.generated",()=> dataBacking.CurrentTimestamp},
                {"date.cohort",()=> dataBacking.FirstPlayTimestamp},
                {"date.update",()=> dataBacking.FirstPlayOfApplicationVersion},
                {"date.metadata",()=> dataBacking.FirstPlayOfMetagameVersion},
                {"date.react",()=> dataBacking.FirstPlayAfterReactivation},
                {"date.session",()=> dataBacking.SessionStartTime},
                {"date.lastSession",()=> dataBacking.LastSessionStartTime},
                {"device.platform",()=> dataBacking.CurrentPlatform},
                {"device.type",()=> dataBacking.CurrentPlatformType},
                {"device.osVersion",()=> dataBacking.CurrentOS},
                {"device.language",()=> dataBacking.CurrentLanguage},
                {"device.internet",()=> dataBacking.CurrentInternetStatus},
                {"version.product",()=> dataBacking.GameVersion.Split('.')},
                {"version.metadata",()=> dataBacking.MetagameVersion},
                {"version.syvidor",()=> dataBacking.CurrentSDKVersion.Split('.')},
                {"version.prevData",()=> dataBacking.LastCurrentMetagameVersion},
                {"user.location",()=> dataBacking.CurrentLocation},
                {"user.timezone",()=> dataBacking.CurrentTimezone},
                {"user.flag",()=> "gd"},
                {"game.time",()=> dataBacking.CurrentTotalSeconds}
            };
        }

        public void Update()
        {
            dataBacking.Update();
        }

        public DataLookup(string apiKey, string jsonConfig)
        {
            rawData = jsonConfig;
            BuildData(apiKey);
        }

        public void EventSubmitted()
        {
            dataBacking.EventSubmitted();
        }

        public object LookupRecord(string name, Dictionary<string,object> additionalParameters)
        {
            try
            {
                //check local data first,
                if (records.ContainsKey(name))
                {
                    // Built-in names take priority, so an extra parameter with the same name is
                    // ignored.
                    return records[name]();
                }
                else
                {
                    //then look in the additional paramaters.
                    if (additionalParameters != null && additionalParameters.ContainsKey(name))
                    {
                        return additionalParameters[name];
                    }

                    Logging.LogWarningInternal("Record " + name + " could not be found.");
                }
            }
            catch(Exception e)
            {
                Logging.LogErrorInternal("Failed to lookup record with name: "+name+" - Exception: "+e);
            }

            // Missing names and failing getters both yield the string "unknown", so a record
            // always has some value.
            return "unknown";
        }

        public List<string> LookupBlocks(string eventName)
        {
            if (requiredEventBlocks.ContainsKey(eventName))
            {
                // Returns the stored list itself, so changes made by a caller affect later
                // lookups.
                return requiredEventBlocks[eventName];
            }

            // Unknown events get a fresh empty list, meaning they need no records.
            return new List<string>();
        }

        public long SessionCount
        {
            get{return dataBacking.SessionCount;}
        }
    }
}
