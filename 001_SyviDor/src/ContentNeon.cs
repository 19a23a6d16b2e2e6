/*
 * Loads the Neon skin's sprites from Unity Resources into two ordered lists of five: tiles sliced
 * from one sheet and buttons loaded as separate assets. Load must run before GetTiles or
 * GetButtons return anything. Those getters hand back the stored lists themselves, not copies.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ContentNeon : IContent
{
	// --------------------------------------------------------------------------------------------

	private readonly List<Sprite> _tiles;
	private readonly List<Sprite> _buttons;

	// --------------------------------------------------------------------------------------------
	// Public Methods
	// --------------------------------------------------------------------------------------------

	public	ContentNeon()
	{
		_tiles		= new List<Sprite>();
		_buttons	= new List<Sprite>();
	}

	// --------------------------------------------------------------------------------------------

	public bool		Load()
	{
		string path = "AssetSets/AssetPack-Neon";

		// Every slice of the sheet is loaded at once and searched by name. Tile indices 0 to 4
		// therefore follow the _0 to _4 suffixes, not the order of the returned array.
		Sprite[] tiles = Resources.LoadAll<Sprite>(path + "/NeonAssetSheet-Neon");
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "NeonAssetSheet-Neon_0"));
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "NeonAssetSheet-Neon_1"));
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "NeonAssetSheet-Neon_2"));
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "NeonAssetSheet-Neon_3"));
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "NeonAssetSheet-Neon_4"));

		_buttons.Add(Resources.Load<Sprite>(path + "/Red_button"));
		_buttons.Add(Resources.Load<Sprite>(path + "/Blue_button"));
		_buttons.Add(Resources.Load<Sprite>(path + "/Purple_button"));
		_buttons.Add(Resources.Load<Sprite>(path + "/Green_button"));
		_buttons.Add(Resources.Load<Sprite>(path + "/Yellow_button"));

		// Resources.Load gives null for a missing path, so a wrong button name makes Load return
		// false. The lists are not cleared.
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
