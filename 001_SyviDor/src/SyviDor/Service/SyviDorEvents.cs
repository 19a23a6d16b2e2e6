/*
 * Holds the analytics event names the game sends, and the hosted service that starts WeldaTix at a
 * fixed API level. SyviDorService.Initialise builds the configuration for its level, runs that
 * configuration's setup, and only then sends the load-game event. The event therefore goes out
 * after WeldaTix.Api.Initialise has been called.
 */
using UnityEngine;

namespace SyviDor.Service
{
    /// <summary>
    /// Event name strings grouped by area of the game. Within this file only HEXMERGE_LOAD_GAME is
    /// sent.
    /// </summary>
    public class SyviDorEvents 
    {
        //Load Game
        public const string HEXMERGE_LOAD_GAME                              = "HexMerge_Load_Game";
        
        //Session
        public const string HEXMERGE_START_SESSION                          = "HexMerge_Start_Session";
        public const string HEXMERGE_END_SESSION                            = "HexMerge_End_Session";

        //Tutorial
        public const string HEXMERGE_TUTORIAL_ONE_COMPLETE                  = "HexMerge_Tutorial_One_Complete";
        public const string HEXMERGE_TUTORIAL_TWO_COMPLETE                  = "HexMerge_Tutorial_Two_Complete";
        public const string HEXMERGE_TUTORIAL_THREE_COMPLETE                = "HexMerge_Tutorial_Three_Complete";
        public const string HEXMERGE_TUTORIAL_FOUR_COMPLETE                 = "HexMerge_Tutorial_Four_Complete";
        public const string HEXMERGE_TUTORIAL_FIVE_COMPLETE                 = "HexMerge_Tutorial_Five_Complete";
        public const string HEXMERGE_TUTORIAL_COMPLETE                      = "HexMerge_Tutorial_Complete";

        //Store Purchase - IAP
        public const string HEXMERGE_STORE_PURCAHSE_ANIMAL                  = "HexMerge_Store_Purchase_Animal";
        public const string HEXMERGE_STORE_PURCAHSE_EMOJI                   = "HexMerge_Store_Purchase_Emoji";
        public const string HEXMERGE_STORE_PURCAHSE_CRAFT                   = "HexMerge_Store_Purchase_Craft";

        //Store Purchase - Ad
        public const string HEXMERGE_STORE_AD_WAVEY                         = "HexMerge_Store_Ad_Wavey";
        public const string HEXMERGE_STORE_AD_SHADOW                        = "HexMerge_Store_Ad_Shadow";
        public const string HEXMERGE_STORE_AD_NEON                          = "HexMerge_Store_Ad_Neon";

        //Inifinite
        public const string HEXMERGE_INFINITE_RESTART                       = "HexMerge_Infinite_Restart";
        public const string HEXMERGE_INFINITE_AD_WATCH                      = "HexMerge_Infinite_Ad_Watch";
        public const string HEXMERGE_INFINITE_QUIT                          = "HexMerge_Infinite_Quit";
    }

    internal class SyviDorService :  IHostedService
    {
        /// <summary>
        /// Fixed at LIVE, so the factory returns the live configuration with logging off. Changing
        /// this value is how the service switches to the staging or debug keys.
        /// </summary>
        private SyvidorApiLevel apiLevel = SyvidorApiLevel.LIVE;

    	public	SyviDorService()
    	{

    	}

        public void Initialise(GameObject gameObject)
        {
            // The configuration object is used once and not kept.
            IGaasworkConfiguration syviDor = SyviDorConfigurationFactory.GetConfiguration(apiLevel);
            syviDor.Initialise();
            WeldaTix.Api.SendAnalyticsEvent(SyviDorEvents.HEXMERGE_LOAD_GAME);
        }

        public void Update(float elapsedTime)
        {

        }
    }
}
