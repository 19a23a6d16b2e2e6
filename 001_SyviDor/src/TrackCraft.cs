/*
 * Builds the craft music channel from its theme clip in Resources; if loading fails it logs an
 * error and still returns a channel.
 */
using UnityEngine;
public class TrackCraft:IMusicTrack
{
    public MusicChannel Load(AudioSource source)
    {
        var loc = "AssetSets/AssetPack-Minecraft/Audio";
        var track = Resources.Load<AudioClip>(loc + "/Minecraft theme");
        if (track == null)
        {
            Debug.LogError(nameof(TrackDefault) + "Failed To Load");
        }

        var channel = new MusicChannel(source, track);
       
        return channel;
    }
}
