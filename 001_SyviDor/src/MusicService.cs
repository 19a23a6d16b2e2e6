/*
 * Builds one MusicChannel per skin at start-up, then starts the track for the player's saved skin
 * at the saved volume, and switches tracks when the skin changes. All channels share the manager's
 * AudioSource, so playing one replaces whatever clip was playing.
 */
using System.Collections.Generic;
using UnityEngine;

internal class MusicService : IHostedService
{
    private Skins _selected;
    private Dictionary<Skins, MusicChannel> _musicChannels;
    private  MusicLoader _loader;

    public MusicService()
    {
    }

    public void Initialise(GameObject gameObject)
    {
        var source = gameObject.GetComponent<AudioSource>();
        var playerService= ServiceManager.GetService<PlayerService>();
        _musicChannels = new Dictionary<Skins, MusicChannel>();
        _loader = new MusicLoader(source);
        _musicChannels.Add(Skins.DEFAULT, _loader.Load(Skins.DEFAULT));
        _musicChannels.Add(Skins.NEON, _loader.Load(Skins.NEON));
        _musicChannels.Add(Skins.SHADOW, _loader.Load(Skins.SHADOW));
        _musicChannels.Add(Skins.WAVEY, _loader.Load(Skins.WAVEY));
        _musicChannels.Add(Skins.ANIMAL, _loader.Load(Skins.ANIMAL));
        _musicChannels.Add(Skins.CRAFT, _loader.Load(Skins.CRAFT));
        _musicChannels.Add(Skins.EMOJI, _loader.Load(Skins.EMOJI));
        _musicChannels.Add(Skins.PLATFORM, _loader.Load(Skins.PLATFORM));
        // Reads PlayerService's loaded prefs; ServiceManager adds PlayerService before this
        // service. A stored skin with no channel throws KeyNotFoundException.
        _selected = (Skins) playerService.SelectedSkin;
        _musicChannels[_selected].GetSource().volume = playerService.SoundLevel;
        _musicChannels[_selected].Play();
    }

    public void ChangeSound(Skins skin)
    {
        // Skins that share a clip name, e.g. DEFAULT and NEON, keep the music running and leave
        // _selected unchanged.
        if (_musicChannels[_selected].GetTrackName() == _musicChannels[skin].GetTrackName())
        {
            return;
        }

        _selected = skin;
        _musicChannels[_selected].Play();
    }

    public MusicChannel GetMusicChannel()
    {
        return _musicChannels[_selected];
    }

    public void Update(float elapsedTime)
    {
       
    }
}
