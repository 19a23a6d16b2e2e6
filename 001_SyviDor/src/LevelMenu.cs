/*
 * Level-select carousel. OnEnable puts the item at _startIndex in the active slot. The increment
 * and decrement methods move the index by one within the list and keep the LevelSelectorIcon in
 * step. SendToScene loads the build scene mapped from the current index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelMenu : MonoBehaviour {

    public List<GameObject> _MenuItems;

    [SerializeField]
    private GameObject _ActivePosition;
    [SerializeField]
    private GameObject _LeftPosition;
    [SerializeField]
    private GameObject _RightPositon;
    [SerializeField]
    private GameObject _Icons;

    [SerializeField]
    private int _startIndex;

    /// <summary>
    /// Maps menu index to build scene index; only indices 0 to 3 have an entry.
    /// </summary>
    private Dictionary<int, int> _SceneLookup = new Dictionary<int, int>()
    {
        {0, 3},
        {1, 4},
        {2, 5},
        {3, 6}
    };

    public int CurrentIndex { get; set; }

	void OnEnable()
	{
	   CurrentIndex = _startIndex;
       ProcessMenuItemMove();
	}
	
    public void SendToScene()
    {
        SceneManager.LoadScene(_SceneLookup[CurrentIndex]); 
    }

    public void IncrementMenuItem()
    {
        if(CurrentIndex < _MenuItems.Count - 1)
        {
          CurrentIndex++;
          _Icons.GetComponent<LevelSelectorIcon>().Increment();
          ProcessMenuItemMove();
        }
    }
    
    public void DecrementMenuItem()
    {
        if(CurrentIndex != 0)
        {
            CurrentIndex--;
            _Icons.GetComponent<LevelSelectorIcon>().Decrement();
            ProcessMenuItemMove();
        }
    }

    /// <summary>
    /// Items before the current index go to the left slot, the current one to the active slot, and
    /// later ones to the right. For example, index 1 of 3 items gives left, active, right.
    /// </summary>
    private void ProcessMenuItemMove()
    {
        for(int i = 0; i < _MenuItems.Count; i++)
        {
            if(i < CurrentIndex)
            {
                _MenuItems[i].transform.position = _LeftPosition.transform.position;
            }
            else if(i == CurrentIndex)
            {
                _MenuItems[i].transform.position = _ActivePosition.transform.position;
            }
            else
            {
                _MenuItems[i].transform.position = _RightPositon.transform.position;
            }
        }
    }
}
