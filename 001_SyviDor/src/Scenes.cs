/// <summary>
/// Build indices of the scenes. LevelMenu loads the level scenes 3 to 6 by number, starting at
/// BeginnerLevel.
/// </summary>
public enum Scenes
{
    MainMenu = 0,
    TutorialLevel = 1,
    InfiniteMode = 2,
    BeginnerLevel = 3,
    LevelSelection = 7,
    Store = 8,
    Settings = 9
}
