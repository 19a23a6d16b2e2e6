/*
 * Runs the guided tutorial step by step. Start finds the managers by scene object name, loads the
 * script text, locks every colour button and registers HandleLevelTransition with LevelManager,
 * which calls it back as steps change. Each step recolours grid cells, enables more colour buttons
 * and fades in the script line whose index equals LevelManager.tutorialNumber. At the last step
 * the end event records completion, then sends the player on to Infinite mode the first time, or
 * otherwise back to the main menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using WeldaTix;

public class Tutorial : MonoBehaviour
{
    public Button blue;
    public Button green;
    public Button pink;
    public Button purple;
    public Button orange;

    public Text tutorialText;

    public Text endText;
    public string tutorialPath;
    string[] tutorialScript;

    float textAlpha;
    public float fadeInTime;

    private UIManager uiManager;
    private grid.GridManager gridManager;
    private LevelManager levelManager;
    private grid.GridLoader gridLoader;

    public GameObject fadePanel;

    private Image FadePanelImage;
    private Animator FadePanelAnimator;

    private PlayerService _playerService;

    /// <summary>
    /// Delegate to handle the end of the tutorial.
    /// </summary>
    public delegate void TutorialEndHandler();

    /// <summary>
    /// Event for when the tutorial is over.
    /// </summary>
    private event TutorialEndHandler _tutorialEndEvent;


    // Use this for initialization
    void Start()
    {
        _playerService = ServiceManager.GetService<PlayerService>();

        // Objects are found by the names "Managers" and "UI", so both must exist in the scene when
        // Start runs.
        GameObject managers = GameObject.Find("Managers");
        uiManager = managers.GetComponent<UIManager>();
        levelManager = managers.GetComponent<LevelManager>();
        gridLoader = managers.GetComponent<grid.GridLoader>();

        GameObject UI = GameObject.Find("UI");
        gridManager = UI.GetComponent<grid.GridManager>();

        tutorialScript = ParseScriptFile(tutorialPath);
        // A duration of zero hides the text at once; UpdateTutorialText fades it back in.
        tutorialText.CrossFadeAlpha(0, 0, true);

        blue.interactable = false;
        green.interactable = false;
        purple.interactable = false;
        pink.interactable = false;
        orange.interactable = false;

        levelManager.SetTutorialCallback(HandleLevelTransition);

        // The end handler resets saved tutorial progress to 0 and reads the
        // "HexMerge_tutorialComplete" pref. Unless that pref is 1, the player gets a message and
        // moves on to Infinite mode; otherwise they go straight to the main menu.
        _tutorialEndEvent += () =>
        {
            WeldaTix.Api.SendAnalyticsEvent("HexMerge_Tutorial_Complete");
            _playerService.SetTutorialProgress(0);

            if (PlayerPrefs.GetInt("HexMerge_tutorialComplete") != 1)
            {
                StartCoroutine(EndTutorial());
                ServiceManager.GetService<AchievementService>().Complete("HexMerge_tutorialComplete");
            }
            else
            {
                StartCoroutine(Transition(Scenes.MainMenu));
            }
        };

        FadePanelImage = fadePanel.GetComponent<Image>();
        FadePanelAnimator = fadePanel.GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // CrossFadeAlpha is restarted every frame while the menu is up, so the text keeps fading
        // toward transparent for as long as the menu stays open.
        if (gridManager.menuUp)
        {
            tutorialText.CrossFadeAlpha(0, fadeInTime, true);
        }
    }

    public string[] ParseScriptFile(string path)
    {
        Debug.Log(path);
        // Loads a TextAsset from a Resources folder. Each line of the file is one step's text, and
        // a '|' inside a line becomes a line break, so "Tap blue|to merge" displays as two lines.
        TextAsset scriptFile = (TextAsset)Resources.Load(path);
        string file = scriptFile.text;
        string[] script = file.Split('\n');

        for (int i = 0; i < script.Length; i++)
        {
            script[i] = script[i].Replace('|', '\n');
        }

        return script;
    }

    #region Tutorial Callbacks
    IEnumerator Level1_onLoad()
    {
        // Waits a second and paints six cells blue. After another half second it enables only the
        // blue button and shows step 0's text.
        yield return new WaitForSeconds(1f);
        gridLoader.levelGrid[0][0].SetColor(grid.HexColor.BLUE);
        gridLoader.levelGrid[1][0].SetColor(grid.HexColor.BLUE);
        gridLoader.levelGrid[0][1].SetColor(grid.HexColor.BLUE);
        gridLoader.levelGrid[2][1].SetColor(grid.HexColor.BLUE);
        gridLoader.levelGrid[0][2].SetColor(grid.HexColor.BLUE);
        gridLoader.levelGrid[1][2].SetColor(grid.HexColor.BLUE);

        yield return new WaitForSeconds(0.5f);

        blue.interactable = true;
        UpdateTutorialText();
    }

    IEnumerator Level2_onLoad()
    {
        // Blue stays locked while the board is repainted with green and purple cells, then blue,
        // green and purple are enabled together.
        blue.interactable = false;
        yield return new WaitForSeconds(1f);

        gridLoader.levelGrid[0][0].SetColor(grid.HexColor.GREEN);
        gridLoader.levelGrid[4][0].SetColor(grid.HexColor.GREEN);
        gridLoader.levelGrid[1][1].SetColor(grid.HexColor.GREEN);
        gridLoader.levelGrid[4][1].SetColor(grid.HexColor.GREEN);
        gridLoader.levelGrid[1][2].SetColor(grid.HexColor.GREEN);
        gridLoader.levelGrid[3][2].SetColor(grid.HexColor.GREEN);
        gridLoader.levelGrid[1][3].SetColor(grid.HexColor.GREEN);
        gridLoader.levelGrid[4][3].SetColor(grid.HexColor.GREEN);
        gridLoader.levelGrid[0][4].SetColor(grid.HexColor.GREEN);
        gridLoader.levelGrid[4][4].SetColor(grid.HexColor.GREEN);

        yield return new WaitForSeconds(0.2f);

        gridLoader.levelGrid[1][0].SetColor(grid.HexColor.PURPLE);
        gridLoader.levelGrid[3][0].SetColor(grid.HexColor.PURPLE);
        gridLoader.levelGrid[2][1].SetColor(grid.HexColor.PURPLE);
        gridLoader.levelGrid[3][1].SetColor(grid.HexColor.PURPLE);
        gridLoader.levelGrid[0][2].SetColor(grid.HexColor.PURPLE);
        gridLoader.levelGrid[4][2].SetColor(grid.HexColor.PURPLE);
        gridLoader.levelGrid[2][3].SetColor(grid.HexColor.PURPLE);
        gridLoader.levelGrid[3][3].SetColor(grid.HexColor.PURPLE);
        gridLoader.levelGrid[1][4].SetColor(grid.HexColor.PURPLE);
        gridLoader.levelGrid[3][4].SetColor(grid.HexColor.PURPLE);

        yield return new WaitForSeconds(0.5f);
        blue.interactable = true;
        green.interactable = true;
        purple.interactable = true;
        UpdateTutorialText();
    }

    /// <summary>
    /// The body runs before the first yield, so the buttons are enabled and the text is set in the
    /// same frame StartCoroutine is called.
    /// </summary>
    IEnumerator Level3_onLoad()
    {
        pink.interactable = true;
        orange.interactable = true;
        blue.interactable = true;
        green.interactable = true;
        purple.interactable = true;
        UpdateTutorialText();
        yield return null;
    }

    IEnumerator Level4_Buttons()
    {
        // Locks every colour button for three seconds while Level4_Tiles runs alongside it.
        blue.interactable = false;
        green.interactable = false;
        purple.interactable = false;
        pink.interactable = false;
        orange.interactable = false;

        yield return new WaitForSeconds(3f);

        blue.interactable = true;
        green.interactable = true;
        purple.interactable = true;
        pink.interactable = true;
        orange.interactable = true;
    }

    IEnumerator Level4_Tiles()
    {
        // The wait scales with fadeInTime: with fadeInTime 0.4, the six cells turn INVISIBLE after
        // 1 second.
        yield return new WaitForSeconds(fadeInTime * 2.5f);

        gridLoader.levelGrid[2][2].SetColor(grid.HexColor.INVISIBLE);
        gridLoader.levelGrid[2][3].SetColor(grid.HexColor.INVISIBLE);
        gridLoader.levelGrid[2][4].SetColor(grid.HexColor.INVISIBLE);
        gridLoader.levelGrid[4][2].SetColor(grid.HexColor.INVISIBLE);
        gridLoader.levelGrid[5][3].SetColor(grid.HexColor.INVISIBLE);
        gridLoader.levelGrid[4][4].SetColor(grid.HexColor.INVISIBLE);

        UpdateTutorialText();


    }
    #endregion
    /// <summary>
    /// Case numbers are tutorialNumber values; case 3 runs the "Level4" routines and case 4 reuses
    /// Level3_onLoad.
    /// </summary>
    void HandleLevelTransition()
    {
        // Reads tutorialNumber at the moment LevelManager calls back. Values outside 0 to 5 match
        // no case and do nothing.
        switch (levelManager.tutorialNumber)
        {
            case 0:
                StartCoroutine(Level1_onLoad());
                break;
            case 1:
                WeldaTix.Api.SendAnalyticsEvent("HexMerge_Tutorial_One_Complete");
                StartCoroutine(Level2_onLoad());
                break;
            case 2:
                WeldaTix.Api.SendAnalyticsEvent("HexMerge_Tutorial_Two_Complete");
                StartCoroutine(Level3_onLoad());
                break;
            case 3:
                WeldaTix.Api.SendAnalyticsEvent("HexMerge_Tutorial_Three_Complete");
                StartCoroutine(Level4_Buttons());
                StartCoroutine(Level4_Tiles());
                break;
            
            case 4:
                WeldaTix.Api.SendAnalyticsEvent("HexMerge_Tutorial_Four_Complete");
                StartCoroutine(Level3_onLoad());
                // Level3_onLoad has already set the text before its first yield, so this call sets
                // the same line again and restarts its fade.
                UpdateTutorialText();
                break;
            case 5:
                WeldaTix.Api.SendAnalyticsEvent("HexMerge_Tutorial_Five_Complete");
                _tutorialEndEvent();
                break;

        }
    }

    void UpdateTutorialText()
    {
        tutorialText.CrossFadeAlpha(1, fadeInTime, true);
        // Step n shows line n of the script, so the script needs a line for every tutorialNumber
        // that reaches this method.
        tutorialText.text = tutorialScript[levelManager.tutorialNumber];
    }

    public void SendToTutorial()
    {
        // Marks the tutorial achievement and clears progress before fading out to the main menu.
        ServiceManager.GetService<AchievementService>().Complete("HexMerge_tutorialComplete");
        _playerService.SetTutorialProgress(0);
        StartCoroutine(Transition(Scenes.MainMenu));
    }

    IEnumerator EndTutorial()
    {
        gridManager.ShowRoundCompleteText("Now for a real level");
        yield return new WaitForSeconds(2.5f);
        // Yielding the nested coroutine runs the fade and the scene load inside this one.
        yield return Transition(Scenes.InfiniteMode);
    }

    IEnumerator Transition(Scenes scene)
    {
        FadePanelAnimator.SetBool("FadeOut", true);
        yield return new WaitUntil(() => FadePanelImage.color.a == 1);
        SceneManager.LoadScene((int)scene);
    }
}
