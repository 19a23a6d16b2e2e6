/*
 * Starts WeldaTix with logging on, the staging key and the shared secret. It makes no data sync or
 * analytics call of its own.
 */
using UnityEngine;

namespace SyviDor.Service
{
    public class SyviDorStagingConfiguration : IGaasworkConfiguration
    {
    	public	SyviDorStagingConfiguration()
    	{

    	}

        public void Initialise()
        {
            WeldaTix.Api.Configuration Configuration = new WeldaTix.Api.Configuration();
            Configuration.loggingLevel = WeldaTix.Api.LoggingLevel.LOGGING_ON;
                
            WeldaTix.Api.Initialise(SyviDorConstants.SYVIDOR_API_KEY_STAGING, SyviDorConstants.SYVIDOR_API_SECRET, Configuration);
        }
    }
}
