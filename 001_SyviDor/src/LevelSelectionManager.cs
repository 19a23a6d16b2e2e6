/*
 * Scene navigation from the level selection screen. Each Send method starts a coroutine that fades
 * the panel out and then loads the chosen scene. Awake caches the panel's image and animator, so
 * it must run before any Send call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelSelectionManager : MonoBehaviour
{
    public GameObject Panel;

    private Image FadePanelImage;
    private Animator FadePanelAnimator;

    public LevelSelectionManager()
    {
    }

    public void Awake()
    {
        FadePanelImage = Panel.GetComponent<Image>();
        FadePanelAnimator = Panel.GetComponent<Animator>();
    }

    public void SendToMainMenu()
    {
        StartCoroutine(Transition(Scenes.MainMenu));
    }

    public void SendToLevels()
    {
        StartCoroutine(Transition(Scenes.BeginnerLevel));
    }

    public void SendToTutorial()
    {
        StartCoroutine(Transition(Scenes.TutorialLevel));
    }

    private IEnumerator Transition(Scenes scene)
    {
        FadePanelAnimator.SetBool("FadeOut", true);
        // Waits until the image alpha is exactly 1 before loading the scene.
        yield return new WaitUntil(() => FadePanelImage.color.a == 1);
        SceneManager.LoadScene((int)scene);
    }
}
