/*
 * Steps through a list of level file paths, handing each one to the grid manager to parse. Init
 * must run first. It finds the grid manager on the "UI" object and the UI manager and grid loader
 * on "Managers", then loads the current level. If a tutorial callback was set beforehand, it
 * fast-forwards past as many levels as the player service records as tutorial progress, then calls
 * the callback. NextLevel advances one level and, in tutorial use, saves progress. ReloadLevel
 * re-parses the current file.
 */
using System;
using grid;
using UnityEngine;

public class LevelManager : MonoBehaviour {
    private grid.GridManager gridManager;

    private GridLoader gridLoader;

    /// <summary>
    /// Resource paths of the levels in play order; currentLevel indexes into this array and starts
    /// at 0.
    /// </summary>
    public string[] levelArray;

    public int currentLevel { get; private set; }

    private Action tutorialCallback;

    public int tutorialNumber;
    private PlayerService _playerService;

    void Start()
    {
        _playerService = ServiceManager.GetService<PlayerService>();
    }

	// Update is called once per frame
    void Update() {
    }

    public void SetTutorialCallback( Action action ) {
        tutorialCallback = action;
    }

    public void Init() {
        GameObject UI = GameObject.Find( "UI" );
        gridManager = UI.GetComponent<GridManager>();
        GameObject managerObject = GameObject.Find( "Managers" );
        UIManager uiManager = managerObject.GetComponent<UIManager>();
        uiManager.SetLevelText();
        gridLoader = managerObject.GetComponent<GridLoader>();
        string filePath = levelArray[ currentLevel ];
        gridManager.ParseLevelData( filePath );
        if( tutorialCallback != null ) {
            tutorialNumber = 0;
            // Replays saved progress. With a progression of 2, the grid is cleared and SkipLevel
            // runs twice, leaving currentLevel and tutorialNumber both at 2.
            for( int i = 0; i < _playerService.TutorialProgression; i++ ) {
                gridLoader.ClearLevel();
                SkipLevel();
            }

            tutorialCallback.Invoke();
        }
    }

    /// <summary>
    /// Does the same advance as NextLevel but neither saves progress nor invokes the callback, so
    /// Init can replay levels silently.
    /// </summary>
    private void SkipLevel()
    {
        if (currentLevel < levelArray.Length - 1)
        {
            string nextLevel = levelArray[++currentLevel];
            GameObject managerObject = GameObject.Find("Managers");
            UIManager uiManager = managerObject.GetComponent<UIManager>();
            uiManager.SetLevelText();
            gridManager.ParseLevelData(nextLevel);
        }
        else
        {
            Debug.Log("No level at element " + (currentLevel + 1));
        }
        if (tutorialCallback != null)
        {
            tutorialNumber++;
        }
    }

    public void NextLevel() {
        if( currentLevel < levelArray.Length - 1 ) {
            string nextLevel = levelArray[ ++currentLevel ];
            GameObject managerObject = GameObject.Find( "Managers" );
            UIManager uiManager = managerObject.GetComponent<UIManager>();
            uiManager.SetLevelText();
            gridManager.ParseLevelData( nextLevel );
        }
        else {
            Debug.Log( "No level at element " + ( currentLevel + 1 ) );
        }
        // Runs even when the last level was already reached, so the counter and stored progress
        // still grow by one.
        if( tutorialCallback != null ) {
            tutorialNumber++;
            _playerService.SetTutorialProgress( tutorialNumber );
            tutorialCallback.Invoke();
        }
    }

    public void ReloadLevel() {
        string filePath = levelArray[ currentLevel ];
        gridManager.ParseLevelData( filePath );
    }
}
