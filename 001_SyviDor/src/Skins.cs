/// <summary>
/// Tile sets on sale in the store. The int value is saved as the selected skin, so the order must
/// not change.
/// </summary>
public enum Skins
{
    DEFAULT = 0,
    ANIMAL,
    CRAFT,
    EMOJI,
    NEON,
    SHADOW,
    WAVEY,
    PLATFORM
}

/// <summary>
/// Saved per skin in PlayerPrefs; Locked is 0 so a skin never saved reads as locked.
/// </summary>
public enum SkinState
{
    Locked = 0,
    UnLocked,
    Selected
}
