/*
 * Wraps the emoji theme clip in a looping MusicChannel on the given AudioSource; a missing clip is
 * logged, then wrapped as null.
 */
using UnityEngine;
public class TrackEmoji:IMusicTrack
{
        public MusicChannel Load(AudioSource source)
        {
            var loc = "AssetSets/AssetPack-Emoji/Audio";
            var track = Resources.Load<AudioClip>(loc + "/emoji_theme");
            if (track == null)
            {
                Debug.LogError(nameof(TrackDefault) + "Failed To Load");
            }

            var channel = new MusicChannel(source, track);
           
            return channel;
        }
}
