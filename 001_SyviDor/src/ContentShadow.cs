/*
 * Loads the Shadow skin into ordered sprite lists from Unity Resources: five tiles sliced from the
 * AssetSheet_Shadow sheet and five separate buttons. Load returns whether all ten were found. The
 * getters return the lists it filled, which every caller shares.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ContentShadow : IContent
{
	// --------------------------------------------------------------------------------------------

	private readonly List<Sprite> _tiles;
	private readonly List<Sprite> _buttons;

	// --------------------------------------------------------------------------------------------
	// Public Methods
	// --------------------------------------------------------------------------------------------

	public	ContentShadow()
	{
		_tiles		= new List<Sprite>();
		_buttons	= new List<Sprite>();
	}

	// --------------------------------------------------------------------------------------------

	public bool		Load()
	{
		string path = "AssetSets/AssetPack-Shadow";

		// This sheet and its slices use an underscore separator where the other skins use a
		// hyphen. Each lookup needs the exact slice name or it yields null.
		Sprite[] tiles = Resources.LoadAll<Sprite>(path + "/AssetSheet_Shadow");
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "AssetSheet_Shadow_0"));
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "AssetSheet_Shadow_1"));
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "AssetSheet_Shadow_2"));
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "AssetSheet_Shadow_3"));
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "AssetSheet_Shadow_4"));

		_buttons.Add(Resources.Load<Sprite>(path + "/Red_button"));
		_buttons.Add(Resources.Load<Sprite>(path + "/Blue_button"));
		_buttons.Add(Resources.Load<Sprite>(path + "/Orange_button"));
		_buttons.Add(Resources.Load<Sprite>(path + "/Green_button"));
		_buttons.Add(Resources.Load<Sprite>(path + "/Purple_button"));

		// Returning false does not undo the adds. A repeated Load call would append another five
		// sprites to each list.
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
