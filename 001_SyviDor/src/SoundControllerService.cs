/*
 * Applies volume changes. Both adjust methods save the level through PlayerService, and only the
 * music one also sets the volume on the current music channel's AudioSource. Every channel shares
 * that source, so the new volume carries over when the track changes.
 */
using UnityEngine;

public class SoundControllerService : IHostedService
{
        MusicService musicService;
        PlayerService _playerservice;

        public SoundControllerService()
        {}

        public void Initialise(GameObject gameObject)
        {
            musicService = ServiceManager.GetService<MusicService>();
            _playerservice = ServiceManager.GetService<PlayerService>();
        }
        
        public void Update(float elapsedTime)
        {}

        public void AdjustSFXVolume(float Value)
        {
            _playerservice.SetSfxLevel(Value);
        }

        public void AdjustMusicVolume(float Value)
        {
           _playerservice.SetSoundLevel(Value);
            var channel = musicService.GetMusicChannel();
            var source = channel.GetSource();
            source.volume = Value;
        }

        public float GetSfxVolume()
        {
           return _playerservice.SfxLevel;
        }
}
