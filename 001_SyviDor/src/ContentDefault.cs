/*
 * Loads the default sprite set from Resources: five tile sprites picked by name from one sheet and
 * five button sprites, kept in fixed order. Load returns false if any sprite is missing. The lists
 * are never cleared, so repeated calls keep appending.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ContentDefault : IContent
{
    private readonly List<Sprite> _tiles;
    private readonly List<Sprite> _buttons;

    public ContentDefault()
    {
        _tiles = new List<Sprite>();
        _buttons = new List<Sprite>();
    }

    public bool Load()
    {
        var pathroot = "AssetSets/AssetPack-Default";
        var textures = Resources.LoadAll<Sprite>(pathroot + "/AssetSheet_Default");

        _tiles.Add(textures.SingleOrDefault<Sprite>(x => x.name == "AssetSheet_Default_0"));
        _tiles.Add(textures.SingleOrDefault<Sprite>(x => x.name == "AssetSheet_Default_1"));
        _tiles.Add(textures.SingleOrDefault<Sprite>(x => x.name == "AssetSheet_Default_2"));
        _tiles.Add(textures.SingleOrDefault<Sprite>(x => x.name == "AssetSheet_Default_3"));
        _tiles.Add(textures.SingleOrDefault<Sprite>(x => x.name == "AssetSheet_Default_4"));

        _buttons.Add(Resources.Load<Sprite>(pathroot +"/Red_Button"));
        _buttons.Add(Resources.Load<Sprite>(pathroot + "/Blue_Button"));
        _buttons.Add(Resources.Load<Sprite>(pathroot + "/Orange_Button"));
        _buttons.Add(Resources.Load<Sprite>(pathroot + "/Green_Button"));
        _buttons.Add(Resources.Load<Sprite>(pathroot + "/Purple_Button"));

        // Both lists are checked after filling, so a false result still leaves partial entries in
        // them.
        if (_tiles.Contains(null) || _buttons.Contains(null))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the field itself, so changes made by one caller affect every later caller.
    /// </summary>
    public List<Sprite> GetTiles()
    {
        return _tiles;
    }

    public List<Sprite> GetButtons()
    {
        return _buttons;
    }
}
