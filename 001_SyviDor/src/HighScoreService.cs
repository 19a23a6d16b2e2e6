/*
 * Keeps the best local score in memory and in PlayerPrefs under one key. Initialise loads it,
 * using 0 when the key is absent.
 */
using UnityEngine;

public class HighscoreService : IHostedService
{
	// --------------------------------------------------------------------------------------------
	int _localScore;
	// --------------------------------------------------------------------------------------------
	// Public Methods
	// --------------------------------------------------------------------------------------------

	public HighscoreService()
	{
	}

	// --------------------------------------------------------------------------------------------

	public void Initialise(GameObject gameObject)
	{
		_localScore = PlayerPrefs.GetInt("HexMerge_localHighscore", 0);
	}

	// --------------------------------------------------------------------------------------------

	public void Update(float elapsedTime)
	{
	}

	// --------------------------------------------------------------------------------------------

	public bool UpdateScore(int score)
	{
		// Only a strictly higher score counts. With 120 stored, 150 saves and returns true, a
		// second 150 returns false, and zero or negative scores never beat the default of 0.
		if (score > _localScore)
		{
			_localScore = score;
			PlayerPrefs.SetInt("HexMerge_localHighscore", score);
			return true;
		}

		return false;
	}

	// --------------------------------------------------------------------------------------------
}
