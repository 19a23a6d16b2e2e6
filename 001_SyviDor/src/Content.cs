using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A skin's sprites. Both lists hold five entries in the order pink, blue, green, purple, orange.
/// </summary>
public interface IContent
{
    bool Load();
    List<Sprite> GetTiles();
    List<Sprite> GetButtons();
}

/// <summary>
/// A skin's five button sound effects, in the same order as its sprites.
/// </summary>
public interface ISfxPack
{
    void Load();
    List<AudioClip> GetSoundEffects();
}

/// <summary>
/// A skin's music theme, played through the shared music source.
/// </summary>
public interface IMusicTrack
{
    MusicChannel Load(AudioSource source);
}
