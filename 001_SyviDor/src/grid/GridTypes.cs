namespace grid {
    /// <summary>
    /// Tile colours. The five playable colours come first, in the order START tiles cycle them;
    /// START marks the player's first tile and INVISIBLE a hole in the grid.
    /// </summary>
    public enum HexColor {
        BLUE,
        PURPLE,
        GREEN,
        PINK,
        ORANGE,
        START,
        INVISIBLE
    }

    /// <summary>
    /// infinite recolours one layout round after round, tutorial walks the scripted levels and
    /// level walks a scene's levelArray.
    /// </summary>
    public enum GameMode {
        infinite,
        tutorial,
        level
    }

    /// <summary>
    /// Which effects GridManager plays; All and ComboScreenShake shake the camera on a combo.
    /// </summary>
    public enum GridControl {
        All,
        ComboScreenShake
    }
}
