/*
 * Store scene controls: fades back to the main menu and hides the processing overlay when asked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using WeldaTix;
using UnityEngine.Purchasing;

class StoreManager : MonoBehaviour
{
    public GameObject Panel;
    public GameObject ProcessingPanel;

    private Image FadePanelImage;
    private Animator FadePanelAnimator;

    private void Start()
    {
        FadePanelImage = Panel.GetComponent<Image>();
        FadePanelAnimator = Panel.GetComponent<Animator>();
    }

    public void SendToMainMenu()
    {
        StartCoroutine(Transition(Scenes.MainMenu));
    }

    public void CloseProcessingPanel()
    {
        ProcessingPanel.SetActive(false);
    }

    private IEnumerator Transition(Scenes scene)
    {
        FadePanelAnimator.SetBool("FadeOut", true);
        // Waits until the animator has made the fade panel fully opaque, tested as alpha exactly
        // 1, then loads the scene by the build index taken from Scenes.
        yield return new WaitUntil(() => FadePanelImage.color.a == 1);
        SceneManager.LoadScene((int)scene);
    }
}
