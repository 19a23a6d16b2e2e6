using UnityEngine;
using UnityEngine.Events;
using Assets.Scripts;

/// <summary>
/// Wraps one AudioSource and the looping clip it plays; several channels may share the same source,
/// so playing one replaces whatever clip the source held.
/// </summary>
public class MusicChannel
{
   AudioClip _loopTrack;
   AudioSource _currentPlaying;
   private delegate void IntroTrackEndHandler();

   public MusicChannel(AudioSource source, AudioClip  loopTrack)
    {
        _currentPlaying = source;
        _loopTrack =  loopTrack;    
        // Set once here so every track played through this source repeats until stopped.
        _currentPlaying.loop = true;
    }
   
    public  void Play() 
    {
        // The clip is assigned on each Play because another channel on the same source may have
        // swapped it.
        _currentPlaying.clip = _loopTrack;
        _currentPlaying.Play();
    }

   public void Stop()
    {
        _currentPlaying.Stop();
    }

   public AudioSource GetSource()
    {
        return  _currentPlaying;
    }

    public string GetTrackName()
    {
        return _loopTrack.name;
    }
}
