/*
 * Shows progress through a row of portions by toggling each portion animator's "FadeIn" flag as an
 * index moves. OnEnable fades in the first portion, and OnDisable resets the index to 0 and clears
 * every flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelSelectorIcon : MonoBehaviour {

    public List<GameObject> _Portions;
    private int _currentState;

    // Use this for initialization
    void OnEnable () {
       _Portions[0].GetComponent<Animator>().SetBool("FadeIn", true);
	}
	
	void OnDisable()
	{
	  _currentState = 0;
	  for(int i = 0; i < _Portions.Count; i++)
	  {
	      _Portions[i].GetComponent<Animator>().SetBool("FadeIn", false);
	  }
	}
	
    public void Increment()
    {
        if(_currentState != _Portions.Count - 1)
        {
          _currentState++;
          ProcessIncrement();
        }
    }

    public void Decrement()
    {
        if(_currentState != 0)
        {
            _currentState--;
            ProcessIncrement();
        }
    }

    /// <summary>
    /// Fades in the portion at the index and fades out any after it. Earlier portions keep their
    /// flag, so going from 2 back to 1 only clears portion 2.
    /// </summary>
    private void ProcessIncrement()
    {
        for(int i = 0; i < _Portions.Count; i++)
        {
            if(i == _currentState 
               && _Portions[i].GetComponent<Animator>().GetBool("FadeIn") == false)
            {
                _Portions[i].GetComponent<Animator>().SetBool("FadeIn", true);
            }
            if(i > _currentState 
               && _Portions[i].GetComponent<Animator>().GetBool("FadeIn"))
                {
                    _Portions[i].GetComponent<Animator>().SetBool("FadeIn", false);
                }
        }
    }
}
