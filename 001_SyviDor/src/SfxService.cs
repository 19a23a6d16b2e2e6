/*
 * Keeps one sound-effect pack per skin and loads every pack's clips during Initialise, so later
 * lookups return packs that are already filled. The four skins without their own pack each get a
 * separate SFX_Default instance. GetSfx throws KeyNotFoundException for a skin with no entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class SfxService : IHostedService
{
    private Dictionary<Skins , ISfxPack> _sfxsPacks;
   
    public SfxService()
    { }
   
    public void Initialise(GameObject gameObject)
    {
        _sfxsPacks = new Dictionary<Skins, ISfxPack>();
        _sfxsPacks.Add(Skins.DEFAULT, new SFX_Default());
        _sfxsPacks.Add(Skins.ANIMAL, new SFX_Animal());
        _sfxsPacks.Add(Skins.CRAFT, new SFX_Craft());
        _sfxsPacks.Add(Skins.EMOJI, new SFX_Emoji());
        _sfxsPacks.Add(Skins.NEON, new SFX_Default());
        _sfxsPacks.Add(Skins.SHADOW, new SFX_Default());
        _sfxsPacks.Add(Skins.WAVEY, new SFX_Default());
        _sfxsPacks.Add(Skins.PLATFORM, new SFX_Default()); 

        foreach(var value in _sfxsPacks.Values )
        {
            value.Load(); 
        }
    }

    public ISfxPack GetSfx(Skins skin)
    {
        return _sfxsPacks[skin]; 
    }

    public void Update(float elapsedTime)
    {
    }
}
