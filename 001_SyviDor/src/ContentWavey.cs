/*
 * Loads the Wavey skin's five tile sprites and five button sprites from Unity Resources. Load
 * fills both lists in index order and reports missing assets with false. GetTiles and GetButtons
 * return the same lists, so the order chosen in Load is what the rest of the game sees.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ContentWavey : IContent
{
	// --------------------------------------------------------------------------------------------

	private readonly List<Sprite> _tiles;
	private readonly List<Sprite> _buttons;

	// --------------------------------------------------------------------------------------------
	// Public Methods
	// --------------------------------------------------------------------------------------------

	public	ContentWavey()
	{
		_tiles		= new List<Sprite>();
		_buttons	= new List<Sprite>();
	}

	// --------------------------------------------------------------------------------------------

	public bool		Load()
	{
		string path = "AssetSets/AssetPack-Wavey";

		// The slices inside AssetSheet-Wavey are named AssetSheet-Wavey-old_N rather than after
		// the sheet path. The lookups must use that exact name or they get null.
		Sprite[] tiles = Resources.LoadAll<Sprite>(path + "/AssetSheet-Wavey");
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "AssetSheet-Wavey-old_0"));
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "AssetSheet-Wavey-old_1"));
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "AssetSheet-Wavey-old_2"));
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "AssetSheet-Wavey-old_3"));
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "AssetSheet-Wavey-old_4"));

		_buttons.Add(Resources.Load<Sprite>(path + "/Red_Button"));
		_buttons.Add(Resources.Load<Sprite>(path + "/Blue_Button"));
		_buttons.Add(Resources.Load<Sprite>(path + "/Green_Button"));
		_buttons.Add(Resources.Load<Sprite>(path + "/Orange_Button"));
		_buttons.Add(Resources.Load<Sprite>(path + "/Brown_Button"));

		// Any null from a failed lookup or load makes this false, but the lists keep their
		// entries.
		if (_tiles.Contains(null) || _buttons.Contains(null))
		{
			return false;
		}

		return true;
	}

	// --------------------------------------------------------------------------------------------

	public List<Sprite>		GetTiles()
	{
		return _tiles;
	}

	// --------------------------------------------------------------------------------------------

	public List<Sprite>		GetButtons()
	{
		return _buttons;
	}

	// --------------------------------------------------------------------------------------------
}
