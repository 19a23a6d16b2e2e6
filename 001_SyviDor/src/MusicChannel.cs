/*
 * Wraps an AudioSource with one looping clip. Play loads that clip into the source before playing,
 * so channels that share a source switch tracks just by calling Play.
 */
using UnityEngine;
using UnityEngine.Events;
using Assets.Scripts;

public class MusicChannel
{
   AudioClip _loopTrack;
   AudioSource _source;
   private delegate void IntroTrackEndHandler();

   public MusicChannel(AudioSource source, AudioClip  loopTrack)
    {
        _source = source;
        _loopTrack =  loopTrack;    
        _source.loop = true;
    }
   
    public  void Play() 
    {
        _source.clip = _loopTrack;
        _source.Play();
    }

   public void Stop()
    {
        _source.Stop();
    }

   public AudioSource GetSource()
    {
        return  _source;
    }

    public string GetTrackName()
    {
        return _loopTrack.name;
    }
}
