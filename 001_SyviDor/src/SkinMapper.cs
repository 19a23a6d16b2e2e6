/*
 * Three lookup tables keyed by Skins, with one entry per skin in each. They give the PlayerPrefs
 * key holding a skin's state, the id of the event counted when it is unlocked, and its store
 * product id. SkinManager reads them from skin to id, and goes from a product id back to a skin by
 * scanning its tiles.
 */
using WeldaTix;
using System.Collections.Generic;
using UnityEngine;

class SkinMapper
{
    public static Dictionary<Skins, string> SkinMap = new Dictionary<Skins, string>()
    {
        {Skins.DEFAULT, "SkinDefault"},
        {Skins.ANIMAL, "SkinAnimal"},
        {Skins.CRAFT, "SkinCraft"},
        {Skins.EMOJI, "SkinEmoji" },
        {Skins.NEON, "SkinNeon" },
        {Skins.SHADOW, "SkinShadow" },
        {Skins.WAVEY, "SkinWavey" },
        {Skins.PLATFORM, "SkinPlatform"},
    };

    public static Dictionary<Skins, string> SkinEventMap = new Dictionary<Skins, string>()
    {
        {Skins.DEFAULT, string.Empty},
        {Skins.ANIMAL, "ACHIEVEMENT_ID_ANIMAL"},
        {Skins.CRAFT, "ACHIEVEMENT_ID_CRAFT"},
        {Skins.EMOJI, "ACHIEVEMENT_ID_EMOJI" },
        {Skins.NEON, "ACHIEVEMENT_ID_NEON"},
        {Skins.SHADOW, "ACHIEVEMENT_ID_SHADOW" },
        {Skins.WAVEY, "ACHIEVEMENT_ID_WAVEY" },
        {Skins.PLATFORM, "ACHIEVEMENT_ID_PLATFORM" },
    };

    /// <summary>
    /// An id with "ad" in it marks a skin that is unlocked by a rewarded ad rather than bought.
    /// </summary>
    public static Dictionary<Skins, string> IapMapper = new Dictionary<Skins, string>()
    {
        {Skins.DEFAULT, string.Empty},
        {Skins.ANIMAL, "skin3"},
        {Skins.CRAFT, "skin1"},
        {Skins.EMOJI, "skin2"},
        {Skins.NEON, "ad1"},
        {Skins.SHADOW, "ad2" },
        {Skins.WAVEY, "ad3" },
        {Skins.PLATFORM, "ad4" },
    };
}
