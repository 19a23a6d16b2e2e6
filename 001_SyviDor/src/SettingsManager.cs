/*
 * Drives the settings screen. It seeds the music and effects sliders and the mute toggles from
 * saved levels, pushes every change through SoundControllerService, plays a test effect when
 * dragging the effects slider ends, and fades back to the main menu on Escape. Sliders and toggles
 * drive each other, so one change can run several listeners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingsManager : MonoBehaviour
{
    public GameObject Panel;
    public GameObject processingPanel;
    private SoundControllerService SoundControllerService;
    private Image FadePanelImage;
    private Animator FadePanelAnimator;
    public Slider MusicVolume;
    public Slider SfxVolume;
    public Toggle MuteMusic;
    public Toggle MuteSfx; 
   public AudioSource TestEffect;
    
    void Start()
    {
        SoundControllerService = ServiceManager.GetService<SoundControllerService>();
        var playerData = ServiceManager.GetService<PlayerService>();
        FadePanelImage = Panel.GetComponent<Image>();
        FadePanelAnimator = Panel.GetComponent<Animator>();
        MusicVolume.value = playerData.SoundLevel;
        SfxVolume.value = playerData.SfxLevel;
        var sfxEndEvent = SfxVolume.GetComponent<Slider_EndEvent>();
        sfxEndEvent.EndDrag += (val) =>
        {
            TestEffect.volume = val;
            TestEffect.Play();
        };

        // These toggles are set before any listener is added, so starting muted does not change
        // the volume.
        if (playerData.SoundLevel == 0)
        {
            MuteMusic.isOn = true;
        }
        

        if (playerData.SfxLevel == 0)
        {
            MuteSfx.isOn = true;
        }

        MusicVolume.onValueChanged.AddListener((a) => 
        {
            SoundControllerService.AdjustMusicVolume(MusicVolume.value);

            // Raising the slider above 0 while muted turns the toggle off, and the toggle's
            // listener below then sets both volume and slider to 0.5. A single change from 0 to
            // 0.3 while muted therefore leaves the volume at 0.5.
            if (MuteMusic.isOn && MusicVolume.value > 0.0f)
            {
                MuteMusic.isOn = false;
            }

        });

        SfxVolume.onValueChanged.AddListener((a) =>
        {
            SoundControllerService.AdjustSFXVolume(SfxVolume.value);

            if (MuteSfx.isOn && SfxVolume.value > 0.0f)
            {
                MuteSfx.isOn = false;
            }
        });

        MuteMusic.onValueChanged.AddListener((a) =>
        {
            // When setting MusicVolume.value changes the slider, the slider listener runs too and
            // repeats the volume call. Muting sets 0, so that listener leaves the toggle alone.
            if (MuteMusic.isOn)
            {
                SoundControllerService.AdjustMusicVolume(0f);
                MusicVolume.value = 0; 
            }
            if (!MuteMusic.isOn)
            {
                SoundControllerService.AdjustMusicVolume(0.5f);
                MusicVolume.value = 0.5f; 
            }
        });

        MuteSfx.onValueChanged.AddListener((a) =>
        {
            if (MuteSfx.isOn)
            {
                SoundControllerService.AdjustSFXVolume(0);
                SfxVolume.value = 0;
            }
            if (!MuteSfx.isOn)
            {
                SoundControllerService.AdjustSFXVolume(0.5f);
                SfxVolume.value = 0.5f;
                sfxEndEvent.OnPointerUp(null); 
            }
        });
    }

    public void SignIntoGooglePlay()
    {
        processingPanel.SetActive(true);
        ServiceManager.GetService<GooglePlayService>().SignIn(processingPanel);
    }
    
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            StartCoroutine(Transition(Scenes.MainMenu));
        }
    }

    private IEnumerator Transition(Scenes scene)
    {
        FadePanelAnimator.SetBool("FadeOut", true);

        // Waits until the fade image's alpha is exactly 1, so the animation must end at full
        // opacity or the scene never loads.
        yield return new WaitUntil(() => FadePanelImage.color.a == 1);

        UnityEngine.SceneManagement.SceneManager.LoadScene((int)scene); 
    }
}
