/*
 * Loads the five animal sound effects from Resources into a list in a fixed order and hands that
 * list out. Each Load call appends, so calling it twice doubles the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class SFX_Animal : ISfxPack
{
    private List<AudioClip> _sfx;

    public SFX_Animal()
    {
        _sfx = new List<AudioClip>();
    }

    public void Load()
    {
        var loc = "AssetSets/AssetPack-Animal/SFX";
        _sfx.Add(Resources.Load<AudioClip>(loc+"/Penguin1"));
        _sfx.Add(Resources.Load<AudioClip>(loc+"/Pig1"));
        _sfx.Add(Resources.Load<AudioClip>(loc+"/Parrot1"));
        _sfx.Add(Resources.Load<AudioClip>(loc+"/Chick1"));
        _sfx.Add(Resources.Load<AudioClip>(loc+"/Duck1"));
    }
    

    public List<AudioClip> GetSoundEffects()
    {
        return _sfx;
    }
}
