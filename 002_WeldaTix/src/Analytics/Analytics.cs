/*
 * Turns named telemetry events into nested dictionaries and hands them to a backend that batches
 * and uploads them. Init must run first, because it creates the data lookup that SubmitEvent asks
 * for an event's block names and records, and that Update ticks every frame. OnEnable starts a
 * coroutine that drives the backend's write-and-send cycle once per pass for as long as the
 * component runs. Init, a repeated Init and each focus gain submit their own fixed event names.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using WeldaTix.Internal;

namespace WeldaTix.Analytics
{
    internal class Analytics : Singleton<Analytics>
    {
        private AnalyticsBackend analyticsBackend = new AnalyticsBackend();
        private Internal.DataLookup analyticsDataLookup;
        /// <summary>
        /// Separates the first Init from later ones, so a repeated call reports a reinit rather
        /// than a second init.
        /// </summary>
        private bool bEverInit = false;
        private IEnumerator analyticsSubmitCoroutineEnumerator = null;

        private void OnEnable()
        {
            analyticsSubmitCoroutineEnumerator = AnalyticsSubmit();
            StartCoroutine(analyticsSubmitCoroutineEnumerator);
        }

        public void SubmitEvent(string eventName, Dictionary<string, object> additionalParameters = null, string customEventName = null, Dictionary<string, object> customRecords = null)
        {
            Logging.LogInternal("Submitting telemetry event: " + eventName);

            Dictionary<string, object> eventDictionary = new Dictionary<string, object>();
            List<string> blocks = analyticsDataLookup.LookupBlocks(eventName);

            // An event with no configured blocks is dropped before it reaches the backend or
            // EventSubmitted.
            if (blocks.Count == 0)
            {
                Logging.LogErrorInternal("Don't know how to handle event " + eventName);
                return;
            }

            // customEventName only replaces the reported type; blocks are still looked up under
            // eventName.
            string type = customEventName == null ? eventName : customEventName;

            Dictionary<string, object> evt = new Dictionary<string, object>()
            {
                { "type", type }
            };

            if (customRecords != null)
            {
                evt.Add("custom", customRecords);
            }

            eventDictionary.Add("event", evt);

            foreach(string blockName in blocks)
            {
                object record = analyticsDataLookup.LookupRecord(blockName, additionalParameters);

                // A block whose record is null is left out, and none of its parent dictionaries
                // are created.
                if (record == null)
                    continue;

                Dictionary<string, object> container = eventDictionary;

                // A dotted block name becomes a path of nested dictionaries: "device.os" stores
                // the record at eventDictionary["device"]["os"], creating "device" if no earlier
                // block did. A second block with the same full name makes the final Add throw.
                string[] parts = blockName.Split('.');

                for (int i = 0; i < parts.Length - 1; ++i)
                {
                    if (!container.ContainsKey(parts[i]))
                    {
                        container.Add(parts[i], new Dictionary<string, object>());
                    }
                    container = container[parts[i]] as Dictionary<string, object>;
                }

                container.Add(parts[parts.Length-1], record);
            }
           
            analyticsBackend.AddJsonEvent(eventDictionary);

            analyticsDataLookup.EventSubmitted();
        }

        private void _Init(string apikey, string config)
        {
            // Each call replaces the lookup, so a reinit works from fresh lookup state.
            analyticsDataLookup = new Internal.DataLookup(apikey, config);

            if (bEverInit)
            {
                SubmitEvent("gw_sdkReinit");
                return;
            }
            bEverInit = true;

            SubmitEvent("gw_sdkInit");
        }

        static public void Init(String apiKey, String config)
        {
            Instance._Init(apiKey, config);
        }

        ~Analytics()
        {
            Logging.LogInternal("Analytics singleton destroyed");
        }

        void Update()
        {
            analyticsDataLookup.Update();
        }

        IEnumerator AnalyticsSubmit()
        {
            while (true)
            {
                if(analyticsBackend != null)
                {
                    // Yielding the backend's iterator makes the coroutine wait for that whole
                    // write-and-flush pass, including any upload, before it loops.
                    yield return analyticsBackend.UpdateIterator();
                }
                else
                {
                    yield return null;
                }
            }
        }

        void OnApplicationFocus(bool hasFocus)
        {
            // Unity sends this message both when focus is gained and when it is lost; a session
            // starts only on a gain.
            if (hasFocus)
                SubmitEvent("gw_sessionStart");
        }
    }
}
