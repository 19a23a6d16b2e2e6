/*
 * Loads five emoji sound effects from Resources into a list kept in load order. GetSoundEffects
 * returns that list itself, so a caller that changes it changes the pack.
 */
using System.Collections.Generic;
using UnityEngine;

public class SFX_Emoji : ISfxPack
{
    private List<AudioClip> _sfx;

    public SFX_Emoji()
    {
        _sfx = new List<AudioClip>();
    }

    public void Load()
    {
        var location = "AssetSets/AssetPack-Emoji/SFX";

        _sfx.Add(Resources.Load<AudioClip>(location+"/Angry"));
        _sfx.Add(Resources.Load<AudioClip>(location+"/Sick"));
        _sfx.Add(Resources.Load<AudioClip>(location+"/Hearts"));
        _sfx.Add(Resources.Load<AudioClip>(location+ "/Devil"));
        _sfx.Add(Resources.Load<AudioClip>(location+ "/Poo")); 
    }

   
    public List<AudioClip> GetSoundEffects()
    {
        return _sfx;
    }
}
