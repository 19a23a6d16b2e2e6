/*
 * Starts WeldaTix with logging turned off, the live key and the shared secret. Unlike the debug
 * setup, it performs no data sync.
 */
using UnityEngine;

namespace SyviDor.Service
{
    public class SyviDorLiveConfiguration : IGaasworkConfiguration
    {
    	public	SyviDorLiveConfiguration()
    	{

    	}
    	
        public void Initialise()
        {
            WeldaTix.Api.Configuration Configuration = new WeldaTix.Api.Configuration(); 
            Configuration.loggingLevel = WeldaTix.Api.LoggingLevel.LOGGING_OFF;

            WeldaTix.Api.Initialise(SyviDorConstants.SYVIDOR_API_KEY_LIVE, SyviDorConstants.SYVIDOR_API_SECRET, Configuration);
        }
    }
}
