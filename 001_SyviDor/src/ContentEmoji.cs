/*
 * Loads the Emoji skin's artwork from Unity Resources: five tile sprites sliced from one sheet and
 * five standalone button sprites. Load fills both lists in a fixed index order and returns false
 * if any sprite is missing. GetTiles and GetButtons return those same live lists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ContentEmoji : IContent
{
	// --------------------------------------------------------------------------------------------

	private readonly List<Sprite> _tiles;
	private readonly List<Sprite> _buttons;

	// --------------------------------------------------------------------------------------------
	// Public Methods
	// --------------------------------------------------------------------------------------------

	public	ContentEmoji()
	{
		_tiles		= new List<Sprite>();
		_buttons	= new List<Sprite>();
	}

	// --------------------------------------------------------------------------------------------

	public bool		Load()
	{
		string path = "AssetSets/AssetPack-Emoji";

		// Each slice is picked by its exact name. SingleOrDefault yields null when no slice
		// matches, so a renamed slice shows up in the check below, but it throws if two slices
		// share a name.
		Sprite[] tiles = Resources.LoadAll<Sprite>(path + "/AssetSheet-Emoji");
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "AssetSheet-Emoji_0"));
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "AssetSheet-Emoji_1"));
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "AssetSheet-Emoji_2"));
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "AssetSheet-Emoji_3"));
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "AssetSheet-Emoji_4"));

		_buttons.Add(Resources.Load<Sprite>(path + "/Angry_Button"));
		_buttons.Add(Resources.Load<Sprite>(path + "/Sick_Button"));
		_buttons.Add(Resources.Load<Sprite>(path + "/Heart_Button"));
		_buttons.Add(Resources.Load<Sprite>(path + "/Horny_Button"));
		_buttons.Add(Resources.Load<Sprite>(path + "/Poo_button"));

		// A false result leaves the nulls in the lists. Calling Load again appends five more
		// entries to each list.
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
