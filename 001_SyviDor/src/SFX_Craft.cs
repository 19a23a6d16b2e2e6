/*
 * Loads five craft sound effects, ore, grass and wood clips, from Resources in a fixed order. It
 * returns the same list on every request, and a clip that fails to load is added as null.
 */
using System.Collections.Generic;
using UnityEngine;

public class SFX_Craft : ISfxPack
{
    private List<AudioClip> _sfx;

    public SFX_Craft()
    {
        _sfx = new List<AudioClip>();
    }

    public void Load()
    {
        var location = "AssetSets/AssetPack-Minecraft/SFX";

        _sfx.Add(Resources.Load<AudioClip>(location+"/Ore1"));
        _sfx.Add(Resources.Load<AudioClip>(location+"/Grass1"));
        _sfx.Add(Resources.Load<AudioClip>(location+"/Wood1"));
        _sfx.Add(Resources.Load<AudioClip>(location+"/Wood2"));
        _sfx.Add(Resources.Load<AudioClip>(location+"/Ore2"));
    }


    public List<AudioClip> GetSoundEffects()
    {
        return _sfx;
    }
}
