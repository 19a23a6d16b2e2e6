/*
 * Loads the animal sprite set from Resources into two ordered lists: five tiles picked by name
 * from one sheet and five separate button sprites. Load returns false if any lookup found nothing,
 * and both getters return the field lists themselves.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ContentAnimal : IContent
{
    private readonly List<Sprite> _tiles;
    private readonly List<Sprite> _buttons;

    public ContentAnimal()
    {
        _tiles = new List<Sprite>();
        _buttons = new List<Sprite>();
    }

    public bool Load()
    {
        var pathroot = "AssetSets/AssetPack-Animal";

        // Names ending _0 to _4 fix the tile order, so a tile's list index follows its sheet
        // slice.
        var animalAsset = Resources.LoadAll<Sprite>("AssetSets/AssetPack-Animal/AnimalAssetSheet-Animal");
        _tiles.Add(animalAsset.SingleOrDefault<Sprite>(x => x.name == "AnimalAssetSheet-Animal_0"));
        _tiles.Add(animalAsset.SingleOrDefault<Sprite>(x => x.name == "AnimalAssetSheet-Animal_1"));
        _tiles.Add(animalAsset.SingleOrDefault<Sprite>(x => x.name == "AnimalAssetSheet-Animal_2"));
        _tiles.Add(animalAsset.SingleOrDefault<Sprite>(x => x.name == "AnimalAssetSheet-Animal_3"));
        _tiles.Add(animalAsset.SingleOrDefault<Sprite>(x => x.name == "AnimalAssetSheet-Animal_4"));

        // Resources.Load returns null for a missing path, which the check below turns into false.
        _buttons.Add(Resources.Load<Sprite>( pathroot + "/Penguin_Button_v3"));
        _buttons.Add(Resources.Load<Sprite>(pathroot + "/Pig_Button_v3"));
        _buttons.Add(Resources.Load<Sprite>(pathroot + "/Parrot_Button_v3"));
        _buttons.Add(Resources.Load<Sprite>(pathroot + "/Chick_Button_v3"));
        _buttons.Add(Resources.Load<Sprite>(pathroot + "/Duck_Button_v3"));

        if (_tiles.Contains(null) || _buttons.Contains(null))
        {
            return false;
        }
        return true;
    }

    public List<Sprite> GetTiles()
    {
        return _tiles;
    }

    public List<Sprite> GetButtons()
    {
        return _buttons;
    }
}
