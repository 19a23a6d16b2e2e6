/*
 * Main menu navigation. Each Send method fades the panel out through the Transition coroutine,
 * then loads a scene by its Scenes value cast to a build index. On start, a player whose
 * tutorial-complete preference is 0 is sent to the tutorial. The achievement and high score
 * actions show a processing panel and pass it to the Google Play service. Escape sends the app to
 * the background on Android and quits on other platforms.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

class MainMenuManager : MonoBehaviour
{
    public GameObject Panel;
    public GameObject processingPanel;

    private Image FadePanelImage;
    private Animator FadePanelAnimator;

    public MainMenuManager()
    {
    }

    public void Awake()
    {
        FadePanelImage = Panel.GetComponent<Image>();
        FadePanelAnimator = Panel.GetComponent<Animator>();
    }

    public void Start()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install also goes to the
        // tutorial.
        if (PlayerPrefs.GetInt(PlayerPreferenceKeys.TutorialComplete) == 0)
        {
            StartCoroutine(Transition(Scenes.TutorialLevel));
        }
    }

    public void SendToLevelSelection()
    {
        StartCoroutine(Transition(Scenes.LevelSelection));
    }

    public void SendToInfiniteMode()
    {
        StartCoroutine(Transition(Scenes.InfiniteMode));
    }

    public void SendToStore()
    {
        StartCoroutine(Transition(Scenes.Store));
    }
    public void SendToSettings()
    {
        StartCoroutine(Transition(Scenes.Settings));
    }

    public void SendToLevels()
    {
        StartCoroutine(Transition(Scenes.BeginnerLevel));
    }

    public void SendToTutorial()
    {
        StartCoroutine(Transition(Scenes.TutorialLevel));
    }

    public void ShowAchievements()
    {
        // The panel is made visible first and then passed along with the service call.
        processingPanel.SetActive(true);
        ServiceManager.GetService<GooglePlayService>().ShowAchievements(processingPanel);
    }

    public void ShowHiScores()
    {
        processingPanel.SetActive(true);
        ServiceManager.GetService<GooglePlayService>().ShowHiScores(processingPanel);
    }

    private IEnumerator Transition(Scenes scene)
    {
        FadePanelAnimator.SetBool("FadeOut", true);
        yield return new WaitUntil(() => FadePanelImage.color.a == 1);
        SceneManager.LoadScene((int)scene);
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // Calls the Android activity's moveTaskToBack(true), which backgrounds the app
                // instead of ending it.
                using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    currentActivity.Call<bool>("moveTaskToBack",true);
                }
            }
            else
            {
                Application.Quit();
            }
        }
    }
}
