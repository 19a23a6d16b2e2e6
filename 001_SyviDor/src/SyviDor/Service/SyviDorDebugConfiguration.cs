/*
 * Sets up WeldaTix with verbose logging and the debug key, then syncs game data.
 */
using UnityEngine;

namespace SyviDor.Service
{
    public class SyviDorDebugConfiguration : IGaasworkConfiguration
    {
    	public	SyviDorDebugConfiguration()
    	{

    	}

        public void Initialise()
        {
            WeldaTix.Api.Configuration Configuration = new WeldaTix.Api.Configuration();
            Configuration.loggingLevel = WeldaTix.Api.LoggingLevel.LOGGING_VERBOSE;
                
            WeldaTix.Api.Initialise(SyviDorConstants.SYVIDOR_API_KEY_DEBUG, SyviDorConstants.SYVIDOR_API_SECRET, Configuration);
            
            // The callback ignores status, reads the testProp flag of entity test as a bool, logs
            // it and sends an Init complete analytics event. Of the three configurations, only
            // debug syncs here.
            WeldaTix.Api.SyncGameData((status) =>
            {
                bool propValue = (bool)WeldaTix.Api.GetEntity("test").GetFlag("testProp");
                Debug.Log(propValue);
                
                WeldaTix.Api.SendAnalyticsEvent("Init complete");
            });
        }
    }
}
