/*
 * Builds a MusicChannel for a skin by handing the AudioSource from the constructor to that skin's
 * track loader, so every channel it makes shares that one source.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicLoader
{
    private readonly AudioSource _source;
    
    /// <summary>
    /// Five skins map to TrackDefault and so get the same clip.
    /// </summary>
    private Dictionary<Skins, IMusicTrack> _TrackMapper = new Dictionary<Skins, IMusicTrack>()
    {
        { Skins.DEFAULT, new TrackDefault() },
        { Skins.NEON, new TrackDefault() },
        { Skins.SHADOW, new TrackDefault() },
        { Skins.WAVEY, new TrackDefault() },
        { Skins.PLATFORM, new TrackDefault() },
        { Skins.EMOJI, new TrackEmoji() },
        { Skins.CRAFT, new TrackCraft() },
        { Skins.ANIMAL, new TrackAnimal() }
    };

    public MusicLoader(AudioSource source)
    {
        _source = source;
    }

    public MusicChannel Load(Skins skin)
    {
        return _TrackMapper[skin].Load(_source);
    }
}
