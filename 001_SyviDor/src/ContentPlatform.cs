/*
 * Provides the Platform skin's tile and button sprites, loaded from Unity Resources into two lists
 * of five. Load adds entries in a fixed order, so a sprite's index is its identity for whoever
 * reads GetTiles or GetButtons. Load returns false if any asset is absent.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ContentPlatform : IContent
{
	// --------------------------------------------------------------------------------------------

	private readonly List<Sprite> _tiles;
	private readonly List<Sprite> _buttons;

	// --------------------------------------------------------------------------------------------
	// Public Methods
	// --------------------------------------------------------------------------------------------

	public	ContentPlatform()
	{
		_tiles		= new List<Sprite>();
		_buttons	= new List<Sprite>();
	}

	// --------------------------------------------------------------------------------------------

	public bool		Load()
	{
		string path = "AssetSets/AssetPack-Platform";

		// Indices match the name suffixes: tile 0 is the slice ending _0 and tile 4 the one ending
		// _4. A missing slice leaves null at that index.
		Sprite[] tiles = Resources.LoadAll<Sprite>(path + "/AssetPackTemplate-Platform");
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "AssetPackTemplate-Platform_0"));
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "AssetPackTemplate-Platform_1"));
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "AssetPackTemplate-Platform_2"));
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "AssetPackTemplate-Platform_3"));
		_tiles.Add(tiles.SingleOrDefault(x => x.name == "AssetPackTemplate-Platform_4"));

		// Button order here is yellow, blue, brown, red, green. This differs from the other skins,
		// so a given button index does not mean the same colour across skins.
		_buttons.Add(Resources.Load<Sprite>(path + "/Yellow_button"));
		_buttons.Add(Resources.Load<Sprite>(path + "/Blue_Button"));
		_buttons.Add(Resources.Load<Sprite>(path + "/Brown_Button"));
		_buttons.Add(Resources.Load<Sprite>(path + "/Red_Button"));
		_buttons.Add(Resources.Load<Sprite>(path + "/Green_Button"));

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
