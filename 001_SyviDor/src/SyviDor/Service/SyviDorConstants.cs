/*
 * Credentials that each configuration passes to WeldaTix.Api.Initialise: one key per API level and
 * a single secret shared by all three.
 */
using UnityEngine;

namespace SyviDor.Service
{
    public class SyviDorConstants 
    {
    	public	SyviDorConstants() 
        {
        }
        
	    public const string SYVIDOR_API_KEY_DEBUG = "YOUR_SYVIDOR_DEBUG_API_KEY";
	    public const string SYVIDOR_API_KEY_STAGING = "YOUR_SYVIDOR_STAGING_API_KEY";
	    public const string SYVIDOR_API_KEY_LIVE = "YOUR_SYVIDOR_LIVE_API_KEY";
        public const string SYVIDOR_API_SECRET = "YOUR_SYVIDOR_API_SECRET";
    }
}
