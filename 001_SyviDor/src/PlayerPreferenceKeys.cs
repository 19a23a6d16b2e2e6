/// <summary>
/// String keys shared across the game. MainMenuManager reads TutorialComplete from PlayerPrefs, and
/// GridManager passes TotalLevel, PersonalBest, HexCombo and TotalTilesTurned to the achievement
/// service. Most values carry a common prefix, but the Skin_ names and TotalGameCount do not.
/// GridManager writes the game count under a literal equal to TotalGameCount's value, so changing
/// only one of the two strings would split the count across two keys.
/// </summary>
public class PlayerPreferenceKeys {
    public const string CurrentTileSet = "HexMerge_tileSet";
    public const string PersonalBest = "HexMerge_personalBest";

    public const string TotalLevel = "HexMerge_totalLevels";
    public const string MostTilesTurned = "HexMerge_mostTilesTurned";
    public const string TotalTilesTurned = "HexMerge_totalTilesTurned";
    public const string AdCount = "HexMerge_adCount";

    public const string SelectedSkin = "HexMerge_selectedSkin";

    public const string Skin_Default = "SkinDefault";
    public const string Skin_Animal = "SkinAnimal";
    public const string Skin_Craft = "SkinCraft";
    public const string Skin_Emoji = "SkinEmoji";
    public const string Skin_Shadow = "SkinShadow";
    public const string Skin_Neon = "SkinNeon";
    public const string Skin_Wavey = "SkinWavey";
    public const string Skin_Platform = "SkinPlatform";

    public const string TutorialComplete = "HexMerge_tutorialComplete";

    public const string HexCombo = "HexMerge_HexCombo";
    public const string LocalHighScore = "HexMerge_localHighscore";

    public const string TutorialProgress = "HexMerge_TutorialProgress";

    public const string MusicTrack = "HexMerge_SelectedTrack";
    public const string SoundLevel = "HexMerge_SoundLevel";
    public const string SfxLevel = "HexMerge_SfxLevel";

    public const string ReciveNotifications = "HexMerge_ReviewNotifyCount";
    public const string TotalGameCount = "TotlaGameCount";
}
