/*
 * Loads the animal theme clip and wraps it in a looping MusicChannel; a missing clip is logged but
 * still wrapped as null.
 */
using UnityEngine;

public class TrackAnimal : IMusicTrack
{
    public MusicChannel Load(AudioSource source)
    {
        var loc = "AssetSets/AssetPack-Animal/Audio";
        var track = Resources.Load<AudioClip>(loc + "/AnimalTheme");
        if (track == null)
        {
            Debug.LogError(nameof(TrackDefault) + "Failed To Load");
        }

        var channel = new MusicChannel(source, track);
       
        return channel;
    }
}
