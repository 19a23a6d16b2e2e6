/*
 * Sets up the in-level colour buttons and the HUD text. Start themes the five buttons with the
 * selected skin's sprites and sounds and the current effects volume. InitButtons must be called to
 * find the grid and level managers and attach click handlers, since those references stay unset
 * until it runs. Each click, unless DisableUI is set, moves the yellow bar to that button and
 * passes its colour to GridManager.
 */
using grid;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using WeldaTix;

public class UIManager : MonoBehaviour
{

    public Button blue;
    public Button green;
    public Button pink;
    public Button purple;
    public Button orange;
    public Button continueLevel;

    public GameObject Panel;
    public GameObject SettingsMenu;

    private grid.GridManager gridManager;
    private grid.GridLoader gridLoader;
    private LevelManager levelManager;

    [SerializeField]
    private Text levelText;

    [SerializeField]
    private Text movesText;

    [SerializeField]
    private Text scoreText;

    /// <summary>
    /// Blocks the colour buttons while true; ContinueForAd sets it back to false after a rewarded
    /// continue.
    /// </summary>
    public bool DisableUI
    {
        get;
        set;
    }

    public void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        PlayerService playerService = ServiceManager.GetService<PlayerService>();

        // The content and sound sets are looked up by the saved skin id cast to Skins.
        IContent skinContent = ServiceManager.GetService<ContentService>().GetContentSet((Skins)playerService.SelectedSkin);
        ISfxPack sfxPack = ServiceManager.GetService<SfxService>().GetSfx((Skins)playerService.SelectedSkin);
        SoundControllerService soundController = ServiceManager.GetService<SoundControllerService>();

        List<Sprite> buttons = skinContent.GetButtons();
        List<AudioClip> SFX = sfxPack.GetSoundEffects();

        // Both lists are read by fixed index, with pink, blue, green, purple and orange at 0 to 4,
        // so each set needs at least five entries in that order.
        pink.GetComponent<AudioSource>().clip = SFX[0];
        blue.GetComponent<AudioSource>().clip = SFX[1];
        green.GetComponent<AudioSource>().clip = SFX[2];
        purple.GetComponent<AudioSource>().clip = SFX[3];
        orange.GetComponent<AudioSource>().clip = SFX[4];

        pink.GetComponent<AudioSource>().volume = soundController.GetSfxVolume();
        blue.GetComponent<AudioSource>().volume = soundController.GetSfxVolume();
        green.GetComponent<AudioSource>().volume = soundController.GetSfxVolume();
        purple.GetComponent<AudioSource>().volume = soundController.GetSfxVolume();
        orange.GetComponent<AudioSource>().volume = soundController.GetSfxVolume();

        pink.GetComponent<Image>().sprite = buttons[0];
        blue.GetComponent<Image>().sprite = buttons[1];
        green.GetComponent<Image>().sprite = buttons[2];
        purple.GetComponent<Image>().sprite = buttons[3];
        orange.GetComponent<Image>().sprite = buttons[4];

        DisableUI = false;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void LoadMainMenu()
    {
        // for infinite mode, add analytics on quit.
        if (SceneManager.GetSceneByName("Infinite") == SceneManager.GetActiveScene())
        {
            gridManager.AnalyticsEndSess();
            Api.SendAnalyticsEvent("HexMerge_Infinite_Quit");
        }
        SceneManager.LoadScene((int)Scenes.MainMenu);
    }

    /// <summary>
    /// Listeners are added without removing earlier ones, so each call adds another handler to
    /// every button.
    /// </summary>
    public void InitButtons()
    {
        GameObject UI = GameObject.Find("UI");
        gridManager = UI.GetComponent<grid.GridManager>();

        GameObject managers = GameObject.Find("Managers");
        levelManager = managers.GetComponent<LevelManager>();
        gridLoader = managers.GetComponent<grid.GridLoader>();

        blue.onClick.AddListener(() =>
        {
            if (!DisableUI)
            {
                // Each colour handler plays its sound only when that colour is not already
                // selected; the bar and the press are handled either way.
                if (gridLoader.CurrentlySelected() != grid.HexColor.BLUE)
                {
                    blue.GetComponent<AudioSource>().Play();
                }
                SetYellowBar(blue);
                gridManager.HandleButtonPress(grid.HexColor.BLUE);
            }
        });
        green.onClick.AddListener(() =>
        {
            if (!DisableUI)
            {
                if (gridLoader.CurrentlySelected() != grid.HexColor.GREEN)
                {
                    green.GetComponent<AudioSource>().Play();
                }
                SetYellowBar(green);
                gridManager.HandleButtonPress(grid.HexColor.GREEN);
            }
        });
        pink.onClick.AddListener(() =>
        {
            if (!DisableUI)
            {
                if (gridLoader.CurrentlySelected() != grid.HexColor.PINK)
                {
                    pink.GetComponent<AudioSource>().Play();
                }
                SetYellowBar(pink);
                gridManager.HandleButtonPress(grid.HexColor.PINK);
            }
        });
        purple.onClick.AddListener(() =>
        {
            if (!DisableUI)
            {
                if (gridLoader.CurrentlySelected() != grid.HexColor.PURPLE)
                {
                    purple.GetComponent<AudioSource>().Play();
                }
                SetYellowBar(purple);
                gridManager.HandleButtonPress(grid.HexColor.PURPLE);
            }
        });
        orange.onClick.AddListener(() =>
        {
            if (!DisableUI)
            {
                if (gridLoader.CurrentlySelected() != grid.HexColor.ORANGE)
                {
                    orange.GetComponent<AudioSource>().Play();
                }
                SetYellowBar(orange);
                gridManager.HandleButtonPress(grid.HexColor.ORANGE);
            }
        });
        // continueLevel is optional and gets a handler only when it is assigned.
        if (continueLevel != null)
        {
            continueLevel.onClick.AddListener(() =>
            {
                gridManager.Continue();
            });
        }
    }

    public void SetLevelText()
    {
        GameObject managers = GameObject.Find("Managers");
        levelManager = managers.GetComponent<LevelManager>();
        // Finds LevelManager itself, so it works before InitButtons. It shows currentLevel plus
        // one, so 0 reads "Level 1".
        levelText.text = "Level " + (levelManager.currentLevel + 1);
    }

    public void SetMovesText(int moves)
    {
        movesText.text = "" + moves;
    }

    public void SetScoreText(int score)
    {
        scoreText.text = "" + score;
    }

    /// <summary>
    /// Only one ad continue is offered per game; a success grants 5 extra moves and resets the
    /// stored ad count, and an ad that fails brings the game-over screen back.
    /// </summary>
    public void ContinueForAd()
    {
        // The game-over screen is hidden first. The flag is set before the ad plays, so further
        // taps during the ad start no second ad.
        gridManager.GameOverScreen.Deactivate();
        if (!gridManager.hasPlayerWatchedAd)
        {
            gridManager.hasPlayerWatchedAd = true;
            // The panel stays up while the ad plays and is hidden on both outcomes.
            Panel.SetActive(true);
            ServiceManager.GetService<AdService>().PlayRewardAd((bool success) =>
            {
                if (success)
                {
                    Api.SendAnalyticsEvent("HexMerge_Infinite_Ad_Watch");
                    gridManager.movesRemaining += 5;
                    SetMovesText(gridManager.movesRemaining);
                    gridLoader.ShowGrid();
                    gridManager.playAdButton.gameObject.SetActive(false);
                    DisableUI = false;
                    Panel.SetActive(false);
                    PlayerPrefs.SetInt("HexMerge_adCount", 0);
                }
                else
                {
                    Panel.SetActive(false);
                    gridManager.hasPlayerWatchedAd = false;
                    gridManager.GameOverScreen.gameObject.SetActive(true);
                }
            });
        }
    }

    public void ReloadSoundLevels()
    {
        SoundControllerService soundController = ServiceManager.GetService<SoundControllerService>();
        // Re-reads the effects volume into the five buttons' AudioSources; clips and sprites stay
        // as Start set them.
        pink.GetComponent<AudioSource>().volume = soundController.GetSfxVolume();
        blue.GetComponent<AudioSource>().volume = soundController.GetSfxVolume();
        green.GetComponent<AudioSource>().volume = soundController.GetSfxVolume();
        purple.GetComponent<AudioSource>().volume = soundController.GetSfxVolume();
        orange.GetComponent<AudioSource>().volume = soundController.GetSfxVolume();
    }

    public void SetPinkActive()
    {
        pink.interactable = true;
    }

    public void SetOrangeActive()
    {
        orange.interactable = true;
    }

    private void SetYellowBar(Button bttn)
    {
        // make sure that there is only one yellow bar at a time.
        ResetYellowBar();
        // The bar is the button's first child, so every colour button must keep it at child index
        // 0.
        bttn.transform.GetChild(0).gameObject.SetActive(true);
    }


    public void ResetYellowBar()
    {
        // FindGameObjectsWithTag returns only active objects, which are the bars currently
        // showing.
        GameObject[] bars = GameObject.FindGameObjectsWithTag("Bar");
        foreach (GameObject bar in bars)
        {
            bar.SetActive(false);
        }
    }

}

/// <summary>
/// Plain holder for a score and whether it set a new high score.
/// </summary>
public class GameOverDetail
{
    public int score { get; set; }
    public bool newHighscore { get; set; }
}
