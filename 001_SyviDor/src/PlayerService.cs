/*
 * Loads the player's skin, tutorial progress, track and volume levels from PlayerPrefs at start-up
 * and writes each one back whenever a setter changes it. Setting a skin also records it as the
 * music track and asks MusicService to switch music, so that service must already be registered.
 */
using UnityEngine;

public class PlayerService : IHostedService
{   
    public PlayerService()  {   }
    public int SelectedSkin { get; private set; }
    public int TutorialProgression { get; private set; }
    public int SelectedTrack { get; private set; }
    public float SoundLevel { get; private set; }
    public float SfxLevel { get; private set; }

    public void Initialise(GameObject gameObject)
    {
        SelectedSkin = PlayerPrefs.GetInt("HexMerge_selectedSkin" , 0);
        TutorialProgression = PlayerPrefs.GetInt("HexMerge_TutorialProgress", 0);
        SelectedTrack = PlayerPrefs.GetInt("HexMerge_SelectedTrack", 0);
        // These defaults apply only when no value is stored: music 0.5 and effects 0.4.
        SoundLevel =  PlayerPrefs.GetFloat("HexMerge_SoundLevel",0.5f);
        SfxLevel = PlayerPrefs.GetFloat("HexMerge_SfxLevel",0.4f); 
    }
    
    public void Update(float elapsedTime)
    {}

    /// <summary>
    /// Stores the level as given, without clamping.
    /// </summary>
    public void SetSoundLevel(float level)
    {
        SoundLevel = level;
        PlayerPrefs.SetFloat("HexMerge_SoundLevel" , level);
    }

    public void SetSfxLevel(float Sfxlevel)
    {
        SfxLevel = Sfxlevel;
        PlayerPrefs.SetFloat("HexMerge_SfxLevel" , Sfxlevel);
    }

    public void SetSkin(Skins skin)
    {
        SelectedSkin = (int) skin;
        Debug.Log("Selected SKin Set to : " +skin);
        PlayerPrefs.SetInt("HexMerge_selectedSkin" , (int)skin);
        SetMusicTrack(skin);
    }

    public void SetTutorialProgress(int progress)
    {
        Debug.Log("Current Progress: " + progress );
        TutorialProgression = progress;
        Debug.Log("Selected SKin Set to : " + progress);
        PlayerPrefs.SetInt("HexMerge_TutorialProgress" , progress);
    }

    /// <summary>
    /// The track is stored as the skin's integer value, so SelectedTrack holds a skin number.
    /// </summary>
    public void SetMusicTrack(Skins skin)
    {
        SelectedTrack = (int) skin;
        Debug.Log("Selected SKin Set to : " +skin);
        PlayerPrefs.SetInt("HexMerge_SelectedTrack" , (int)skin);
        ServiceManager.GetService<MusicService>().ChangeSound(skin);
    }
}
