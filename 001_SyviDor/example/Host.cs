// The game's example host: it does Unity's part and no more. It makes the persistent object of
// the first scene, builds each scene's objects in code when the scene loads (the names, the
// components and their serialized fields, and the button listeners a scene would wire), steps
// the engine stand-in's frames, and carries out typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using grid;
using Assets.Scripts.Services;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;

public class Host
{
    public static readonly string[] SceneNames =
        { "MainMenu", "Tutorial", "Infinite", "Beginner", "Intermediate", "Advanced", "Expert", "LevelSelection", "Store", "Settings" };

    private const float FrameTime = 0.05f;
    private readonly List<GameObject> roots = new List<GameObject>();

    /// <summary>Makes the persistent object (an AudioSource, then ServiceManager) and loads scene 0.</summary>
    public Host()
    {
        Engine.SceneNames = SceneNames;
        SceneManager.sceneLoaded += (scene, mode) => Build(scene.buildIndex);
        var services = new GameObject("Services");
        services.AddComponent<AudioSource>();
        services.AddComponent<ServiceManager>();
        SceneManager.LoadScene((int)Scenes.MainMenu);
        Settle();
    }

    public bool Quit { get { return Engine.QuitRequested; } }

    private static void Settle()
    {
        for (int i = 0; i < 3; i++) Engine.Step(FrameTime);
    }

    /// <summary>Carries out one command line and answers what it printed.</summary>
    public string Execute(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string name = words.Length > 1 ? words[1] : "";
        GameObject target = GameObject.Find(name);
        switch (words[0])
        {
            case "click":
                Button button = target?.GetComponent<Button>();
                if (button == null || !button.interactable) return "no active button " + name;
                button.onClick.Invoke();
                break;
            case "escape":
                Engine.PressKey(KeyCode.Escape);
                break;
            case "slider":
                Slider slider = target?.GetComponent<Slider>();
                if (slider == null || words.Length < 3) return "no slider " + name;
                slider.value = float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture);
                foreach (IPointerUpHandler handler in target.GetComponentsInChildren<IPointerUpHandler>()) handler.OnPointerUp(new PointerEventData());
                break;
            case "toggle":
                Toggle toggle = target?.GetComponent<Toggle>();
                if (toggle == null || words.Length < 3) return "no toggle " + name;
                toggle.isOn = words[2] == "on";
                break;
            case "wait":
                Engine.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture), FrameTime);
                return "";
            case "show":
                return Screen();
            default:
                return "unknown command: " + words[0] + " (click NAME, escape, slider NAME VALUE, toggle NAME on|off, wait SECONDS, show)";
        }
        Settle();
        return "";
    }

    /// <summary>The screen as text: scene, texts, buttons, controls, panels, grid, music.</summary>
    public string Screen()
    {
        var screen = new StringBuilder("== " + SceneManager.GetActiveScene().name + " ==\n");
        IEnumerable<GameObject> shown = Engine.Objects.Where(g => g.activeInHierarchy).ToList();
        foreach (GameObject g in shown)
        {
            Text text = g.GetComponent<Text>();
            if (text != null && text.text != "" && text.crossFadeAlpha > 0 && text.color.a > 0) screen.AppendLine(g.name + ": " + text.text.Replace("\n", " / "));
            if (g.name.EndsWith("Panel") && g.GetComponent<Animator>() == null || g.name.EndsWith("Prompt") || g.name == "GameOver")
                screen.AppendLine("[" + g.name + " shown]");
            Slider slider = g.GetComponent<Slider>();
            if (slider != null) screen.AppendLine(g.name + " = " + slider.value.ToString("0.00"));
            Toggle toggle = g.GetComponent<Toggle>();
            if (toggle != null) screen.AppendLine(g.name + " = " + (toggle.isOn ? "on" : "off"));
            NotificationListener badge = g.GetComponent<NotificationListener>();
            if (badge != null) screen.AppendLine(g.name + ": " + g.GetComponent<Image>().sprite?.name);
            Skin skin = g.GetComponent<Skin>();
            if (skin != null) screen.AppendLine(g.name + ": " + skin.State);
        }
        screen.AppendLine("Buttons: " + string.Join(" ", shown.Where(g => g.GetComponent<Button>() != null)
            .Select(g => g.GetComponent<Button>().interactable ? g.name : "(" + g.name + ")")));
        LevelMenu menu = shown.Select(g => g.GetComponent<LevelMenu>()).FirstOrDefault(m => m != null);
        if (menu != null)
        {
            screen.AppendLine("Level: " + menu._MenuItems.Single(i => i.transform.position.x == 0).name + "  indicator: "
                + string.Concat(shown.Where(g => g.name.StartsWith("Portion")).Select(g => g.GetComponent<Animator>().GetBool("FadeIn") ? "*" : "-")));
        }
        GridLoader loader = GameObject.Find("Managers")?.GetComponent<GridLoader>();
        if (loader != null)
        {
            int height = loader.levelGrid.Length == 0 ? 0 : loader.levelGrid[0].Length;
            for (int y = 0; y < height; y++)
            {
                var row = new StringBuilder(y % 2 == 0 ? " " : "");
                foreach (Hexagon[] column in loader.levelGrid)
                {
                    Hexagon hex = column[y];
                    char letter = !hex.gameObject.activeInHierarchy ? ' ' : "BPGROS."[(int)hex.color];
                    row.Append(hex.visited ? letter : char.ToLower(letter)).Append(' ');
                }
                screen.AppendLine(row.ToString().TrimEnd());
            }
        }
        AudioSource music = GameObject.Find("Services").GetComponent<AudioSource>();
        screen.Append("Music: " + music.clip?.name + (music.isPlaying ? " playing" : " stopped") + " at " + music.volume.ToString("0.00"));
        return screen.ToString();
    }

    // ---- Building scenes ----------------------------------------------------------------------

    /// <summary>
    /// Builds a scene's objects, top-level objects inactive until all are wired (as a scene file
    /// holds its serialized fields before Awake), then activates them in order.
    /// </summary>
    private void Build(int index)
    {
        roots.Clear();
        switch ((Scenes)index)
        {
            case Scenes.MainMenu: BuildMainMenu(); break;
            case Scenes.LevelSelection: BuildLevelSelection(); break;
            case Scenes.Store: BuildStore(); break;
            case Scenes.Settings: BuildSettings(); break;
            default: BuildLevel(index); break;
        }
        foreach (GameObject root in roots) root.SetActive(true);
    }

    private GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent == null)
        {
            go.SetActive(false);
            roots.Add(go);
        }
        else
        {
            go.transform.SetParent(parent.transform);
            go.SetActive(active);
        }
        return go;
    }

    private Button MakeButton(string name, GameObject parent, UnityAction onClick = null)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    private Text MakeText(string name, GameObject parent, string text = "")
    {
        Text t = Make(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>A fade panel: its Animator's "FadeOut" brings the Image's alpha to 1.</summary>
    private GameObject MakeFadePanel()
    {
        GameObject panel = Make("FadePanel");
        Image image = panel.AddComponent<Image>();
        image.color = new Color(0, 0, 0, 0);
        panel.AddComponent<Animator>().Drive("FadeOut", on => image.color = new Color(0, 0, 0, on ? 1 : 0));
        return panel;
    }

    /// <summary>A top-level panel that stays hidden until the game shows it.</summary>
    private GameObject MakeProcessingPanel()
    {
        GameObject panel = Make("ProcessingPanel");
        roots.Remove(panel);
        return panel;
    }

    private static void SetField(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    private void BuildMainMenu()
    {
        GameObject fade = MakeFadePanel();
        GameObject processing = MakeProcessingPanel();
        GameObject root = Make("MainMenu");
        MainMenuManager menu = root.AddComponent<MainMenuManager>();
        menu.Panel = fade;
        menu.processingPanel = processing;
        MakeButton("Levels", root, menu.SendToLevelSelection);
        MakeButton("Infinite", root, menu.SendToInfiniteMode);
        MakeButton("Tutorial", root, menu.SendToTutorial);
        MakeButton("Store", root, menu.SendToStore);
        MakeButton("Settings", root, menu.SendToSettings);
        MakeButton("Achievements", root, menu.ShowAchievements);
        MakeButton("Leaderboard", root, menu.ShowHiScores);
        foreach (NotificationType type in new[] { NotificationType.Achievement, NotificationType.Highscore })
        {
            GameObject badge = Make(type + "Badge", root);
            badge.AddComponent<Image>();
            NotificationListener listener = badge.AddComponent<NotificationListener>();
            SetField(listener, "_listenType", type);
            SetField(listener, "_idleSprite", new Sprite { name = "idle" });
            SetField(listener, "_notificationSprite", new Sprite { name = "notification" });
            badge.AddComponent<Button>().onClick.AddListener(listener.ClearNotifications);
        }
    }

    private void BuildLevelSelection()
    {
        GameObject fade = MakeFadePanel();
        GameObject root = Make("LevelSelection");
        LevelSelectionManager manager = root.AddComponent<LevelSelectionManager>();
        manager.Panel = fade;
        GameObject icons = Make("Indicator", root);
        LevelSelectorIcon icon = icons.AddComponent<LevelSelectorIcon>();
        GameObject carousel = Make("Carousel", root);
        LevelMenu menu = carousel.AddComponent<LevelMenu>();
        menu._MenuItems = new List<GameObject>();
        icon._Portions = new List<GameObject>();
        for (int i = 0; i < 4; i++)
        {
            menu._MenuItems.Add(Make(SceneNames[(int)Scenes.BeginnerLevel + i] + "Levels", carousel));
            GameObject portion = Make("Portion" + i, icons);
            portion.AddComponent<Animator>();
            icon._Portions.Add(portion);
        }
        string[] slots = { "_ActivePosition", "_LeftPosition", "_RightPositon" };
        for (int i = 0; i < slots.Length; i++)
        {
            GameObject slot = Make(slots[i].TrimStart('_'), root);
            slot.transform.position = new Vector3(new[] { 0, -10, 10 }[i], 0);
            SetField(menu, slots[i], slot);
        }
        SetField(menu, "_Icons", icons);
        MakeButton("Left", root, menu.DecrementMenuItem);
        MakeButton("Right", root, menu.IncrementMenuItem);
        MakeButton("Play", root, menu.SendToScene);
        MakeButton("Tutorial", root, manager.SendToTutorial);
        MakeButton("Back", root, manager.SendToMainMenu);
    }

    private void BuildStore()
    {
        GameObject fade = MakeFadePanel();
        GameObject processing = MakeProcessingPanel();
        GameObject root = Make("Store");
        StoreManager store = root.AddComponent<StoreManager>();
        store.Panel = fade;
        store.ProcessingPanel = processing;
        MakeButton("Close", processing, store.CloseProcessingPanel);
        MakeButton("Back", root, store.SendToMainMenu);
        SkinManager skins = root.AddComponent<SkinManager>();
        skins.ProcessingPanel = processing;
        foreach (Skins id in Enum.GetValues(typeof(Skins)))
        {
            Button buy = MakeButton("Skin_" + id, root);
            Skin skin = buy.gameObject.AddComponent<Skin>();
            skin.SkinID = id;
            skin._BuyButton = buy;
            skin.Lock = Make("Lock", buy.gameObject);
            skin.buttonText = MakeText("Label_" + id, buy.gameObject);
            skins._Skins.Add(buy.gameObject);
        }
    }

    private void BuildSettings()
    {
        GameObject fade = MakeFadePanel();
        GameObject processing = MakeProcessingPanel();
        GameObject root = Make("Settings");
        SettingsManager settings = root.AddComponent<SettingsManager>();
        settings.Panel = fade;
        settings.processingPanel = processing;
        settings.MusicVolume = Make("MusicVolume", root).AddComponent<Slider>();
        settings.SfxVolume = Make("SfxVolume", root).AddComponent<Slider>();
        settings.SfxVolume.gameObject.AddComponent<Slider_EndEvent>();
        settings.MuteMusic = Make("MuteMusic", root).AddComponent<Toggle>();
        settings.MuteSfx = Make("MuteSfx", root).AddComponent<Toggle>();
        settings.TestEffect = Make("TestEffect", root).AddComponent<AudioSource>();
        MakeButton("SignIn", root, settings.SignIntoGooglePlay);
    }

    /// <summary>The tutorial (1), infinite (2) and level scenes (3 to 6) share one layout.</summary>
    private void BuildLevel(int index)
    {
        GameMode mode = index == (int)Scenes.TutorialLevel ? GameMode.tutorial : index == (int)Scenes.InfiniteMode ? GameMode.infinite : GameMode.level;
        GameObject fade = MakeFadePanel();
        GameObject managers = Make("Managers");
        GameObject ui = Make("UI");
        var colours = new Dictionary<string, Button>();
        foreach (string colour in new[] { "Blue", "Green", "Pink", "Purple", "Orange" })
        {
            Button button = MakeButton(colour, ui);
            button.gameObject.AddComponent<AudioSource>();
            GameObject bar = Make("Bar", button.gameObject, false);
            bar.tag = "Bar";
            colours[colour] = button;
        }
        if (mode == GameMode.infinite) colours["Pink"].interactable = colours["Orange"].interactable = false;

        UIManager uiManager = managers.AddComponent<UIManager>();
        managers.AddComponent<GridLoader>();
        LevelManager levels = managers.AddComponent<LevelManager>();
        uiManager.blue = colours["Blue"];
        uiManager.green = colours["Green"];
        uiManager.pink = colours["Pink"];
        uiManager.purple = colours["Purple"];
        uiManager.orange = colours["Orange"];
        uiManager.Panel = Make("AdPanel", ui, false);
        uiManager.SettingsMenu = Make("SettingsMenu", ui, false);
        SetField(uiManager, "levelText", MakeText("LevelText", ui));
        SetField(uiManager, "movesText", MakeText("MovesText", ui));
        SetField(uiManager, "scoreText", MakeText("ScoreText", ui));
        levels.levelArray = mode == GameMode.tutorial
            ? Enumerable.Range(1, 5).Select(i => "LevelData/Tutorial" + i).ToArray()
            : Enumerable.Range(1, 3).Select(i => "LevelData/" + SceneNames[index] + i).ToArray();

        if (mode == GameMode.tutorial)
        {
            Tutorial tutorial = managers.AddComponent<Tutorial>();
            tutorial.blue = colours["Blue"];
            tutorial.green = colours["Green"];
            tutorial.pink = colours["Pink"];
            tutorial.purple = colours["Purple"];
            tutorial.orange = colours["Orange"];
            tutorial.tutorialText = MakeText("TutorialText", ui);
            tutorial.endText = MakeText("EndText", ui);
            tutorial.tutorialPath = "Tutorial/TutorialScript";
            tutorial.fadeInTime = 0.5f;
            tutorial.fadePanel = fade;
            MakeButton("SkipTutorial", ui, tutorial.SendToTutorial);
        }

        GridManager grid = ui.AddComponent<GridManager>();
        grid.gMode = mode;
        grid.control = GridControl.All;
        grid.particleSound = Make("ParticleSound", ui).AddComponent<AudioSource>();
        grid.WinTune = Make("WinTune", ui).AddComponent<AudioSource>();
        grid.LoseTune = Make("LoseTune", ui).AddComponent<AudioSource>();
        grid._winParticle = Make("WinParticle", ui).AddComponent<ParticleSystem>();
        grid._2XParticle = Make("2XParticle", ui).AddComponent<ParticleSystem>();
        grid._4XParticle = Make("4XParticle", ui).AddComponent<ParticleSystem>();
        grid._8XParticle = Make("8XParticle", ui).AddComponent<ParticleSystem>();
        grid.camera = Make("Main Camera", ui).AddComponent<Camera>();
        grid.roundCompleteText = MakeText("RoundText", ui);
        grid.RoundChangeBackground = Make("RoundBackground", ui).AddComponent<Image>();
        grid.winBG = Make("WinBackground", ui, false);

        GameObject prompt = Make("QuitPrompt", ui);
        MakeButton("QuitYes", prompt, uiManager.LoadMainMenu);
        MakeButton("QuitNo", prompt, () => prompt.SetActive(false));
        prompt.SetActive(false);
        grid.QuitPrompt = prompt;

        GameObject over = Make("GameOver", ui);
        GameOverScreen overScreen = over.AddComponent<GameOverScreen>();
        overScreen.scoreText = MakeText("FinalScore", over);
        overScreen.highscoreText = MakeText("NewHighScore", over);
        MakeButton("Restart", over, grid.ResetLevel);
        grid.playAdButton = MakeButton("ContinueForAd", over, uiManager.ContinueForAd);
        MakeButton("Quit", over, uiManager.LoadMainMenu);
        grid.GameOverScreen = overScreen;
        over.SetActive(false);
    }
}
