/*
 * Loads one default tile-turn clip and adds it five times, so its list has five entries like the
 * other packs, each the same clip.
 */
using System.Collections.Generic;
using UnityEngine;

public class SFX_Default : ISfxPack
{
    private List<AudioClip> _sfx;
    
    public SFX_Default()
    {
        _sfx = new List<AudioClip>();
    }

    public void Load()
    {
        var location = "AssetSets/AssetPack-Default/SFX";
        var audio =  Resources.Load<AudioClip>(location+"/DefaultTileTurn");

        _sfx.Add(audio);
        _sfx.Add(audio);
        _sfx.Add(audio);
        _sfx.Add(audio);
        _sfx.Add(audio);
    }


    public List<AudioClip> GetSoundEffects()
    {
        return _sfx;
    }
}
