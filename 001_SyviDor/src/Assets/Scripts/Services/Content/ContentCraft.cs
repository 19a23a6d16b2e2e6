/*
 * Loads the craft-themed sprite set from Resources: five tile sprites sliced from one sheet and
 * five button sprites, each list in a fixed order that callers index by position. Load reports
 * false when any sprite is missing, and the getters hand out the same lists it filled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Services.Content
{
    class ContentCraft : IContent
    {
        private readonly List<Sprite> _tiles;
        private readonly List<Sprite> _buttons;

        public ContentCraft()
        {
            _tiles = new List<Sprite>();
            _buttons = new List<Sprite>();
        }

        /// <summary>
        /// Each call appends five more entries to both lists, so a second call leaves ten in each.
        /// </summary>
        public bool Load()
        {
            var pathroot = "AssetSets/AssetPack-Minecraft";
            // LoadAll returns the sub-sprites of the sheet, which are then picked by name.
            var textures = Resources.LoadAll<Sprite>(pathroot + "/AssetSheet-Minecraft");

            // SingleOrDefault yields null for a missing name, which the check below catches, and
            // throws if two sprites share that name.
            _tiles.Add(textures.SingleOrDefault<Sprite>(x => x.name == "AssetSheet-Minecraft_0"));
            _tiles.Add(textures.SingleOrDefault<Sprite>(x => x.name == "AssetSheet-Minecraft_1"));
            _tiles.Add(textures.SingleOrDefault<Sprite>(x => x.name == "AssetSheet-Minecraft_2"));
            _tiles.Add(textures.SingleOrDefault<Sprite>(x => x.name == "AssetSheet-Minecraft_3"));
            _tiles.Add(textures.SingleOrDefault<Sprite>(x => x.name == "AssetSheet-Minecraft_4"));

            _buttons.Add(Resources.Load<Sprite>(pathroot + "/RedOre_Button"));
            _buttons.Add(Resources.Load<Sprite>(pathroot + "/Grass_Button"));
            _buttons.Add(Resources.Load<Sprite>(pathroot + "/Wood-Button"));
            _buttons.Add(Resources.Load<Sprite>(pathroot + "/Crafting_Button"));
            _buttons.Add(Resources.Load<Sprite>(pathroot + "/Diamond_Button"));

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
}
