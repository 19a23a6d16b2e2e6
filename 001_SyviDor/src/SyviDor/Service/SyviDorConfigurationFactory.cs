/*
 * Maps an API level to a new configuration object. The caller must still call that object's
 * Initialise.
 */
using UnityEngine;

namespace SyviDor.Service
{
    public class SyviDorConfigurationFactory
    {
    	public	SyviDorConfigurationFactory()
    	{

    	}

        public static IGaasworkConfiguration GetConfiguration(SyvidorApiLevel apiLevel)
        {
            switch (apiLevel)
            {
                case SyvidorApiLevel.DEBUG:
                    return new SyviDorDebugConfiguration();
                case SyvidorApiLevel.STAGING:
                    return new SyviDorStagingConfiguration();
                case SyvidorApiLevel.LIVE:
                    return new SyviDorLiveConfiguration();
                // Any level without its own case falls back to the debug configuration, which uses
                // verbose logging.
                default:
                    return new SyviDorDebugConfiguration();
            }
        }
    }
}
