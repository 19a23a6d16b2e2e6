/*
 * Loads the main theme loop used by five skins. On failure it logs an error beginning with
 * TrackDefault and returns a channel with a null clip.
 */
using UnityEngine;

public class TrackDefault:IMusicTrack
{
       public MusicChannel Load(AudioSource source)
        {
            var loc = "AssetSets/AssetPack-Default/Audio";
            var track = Resources.Load<AudioClip>(loc + "/Main_Theme_Loop");
            if (track == null)
            {
                Debug.LogError(nameof(TrackDefault) + "Failed To Load");
            }

            var channel = new MusicChannel(source, track);
           
            return channel;
        }
}
