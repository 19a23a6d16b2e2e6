/*
 * Logs when a new first touch lands on a UI element. Clicked triggers the level selector's
 * slide-out animation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Assets.Scripts.Services;

public class LevelSelectionInput : MonoBehaviour {

    public GameObject _LevelSelector;
   
	void OnEnable () {
	}
	
	void OnDisabled()
	{
		
	}

	// Update is called once per frame
	void Update () {
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                {
                    Debug.Log("Touched the UI");
                }
            }
        }
	}

    public void Clicked()
    {
        // Sets the "SlideOut" animator parameter on the level selector; nothing here sets it back
        // to false.
        _LevelSelector.GetComponent<Animator>().SetBool("SlideOut", true);
    }
}
