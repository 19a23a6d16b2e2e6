using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Services;
using GooglePlayGames;
using grid;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class GameRulesTests
    {
        /// <summary>A fresh engine with the persistent service host, as the game's first scene has it.</summary>
        private static void Boot()
        {
            Engine.Reset();
            Host();
        }

        /// <summary>
        /// The achievements test also calls this without Boot, to add a second manager or a new one
        /// after a restart.
        /// </summary>
        private static void Host()
        {
            var host = new GameObject("Services");
            host.AddComponent<AudioSource>();
            host.AddComponent<ServiceManager>();
        }

        /// <summary>A grid scene's loader; Hexagons read the GridManager on "UI", which is left off here.</summary>
        private static GridLoader Loader()
        {
            Boot();
            // Step skips behaviours that are not active and enabled, so this GridManager exists
            // for lookup but never gets Start or Update.
            new GameObject("UI").AddComponent<GridManager>().enabled = false;
            return new GameObject("Managers").AddComponent<GridLoader>();
        }

        /// <summary>
        /// levelGrid is a jagged array of columns, so this flattens it into one sequence of tiles.
        /// </summary>
        private static IEnumerable<Hexagon> Tiles(GridLoader loader) { return loader.levelGrid.SelectMany(column => column); }

        /// <summary>
        /// Each row gives a move's tile count and the score, multiplier and extra moves expected
        /// for it, e.g. 30 tiles give 2640 points, a multiplier of 8 and 2 extra moves, while 19
        /// tiles give 205 points and none.
        /// </summary>
        [Theory]
        [InlineData(19, 205, 1, 0)]
        [InlineData(20, 440, 2, 0)]
        [InlineData(25, 1100, 4, 0)]
        [InlineData(30, 2640, 8, 2)]
        public void ScoreFactoryRewardsBiggerMovesWithMultipliersAndMoves(int tiles, int score, int multiplier, int extraMoves)
        {
            ScoreDetail detail = ScoreFactory.For(tiles);
            Assert.Equal(score, detail.Score);
            Assert.Equal(multiplier, detail.Multiplier);
            Assert.Equal(extraMoves, detail.ExtraMoves);
        }

        [Fact]
        public void AFloodTurnsTheRegionAndJoinsTouchingTilesUntilTheGridIsComplete()
        {
            GridLoader loader = Loader();
            loader.init();
            loader.ParseLevelData("LevelData/Beginner1", GameMode.level, out int optimal, out int moves);
            // One frame lets the new behaviours run Start before the grid is checked.
            Engine.Step();
            Assert.Equal((4, 7), (optimal, moves));
            Assert.Equal(36, Tiles(loader).Count());
            // The corner tile holds START before any pick is made.
            Assert.Equal(HexColor.START, loader.levelGrid[0][0].color);

            HexColor[] picks = { HexColor.PURPLE, HexColor.BLUE, HexColor.GREEN, HexColor.PURPLE };
            // joins are the tiles each pick adds and region the visited total after it. The start
            // region is 11 - 10 = 1 tile, then 11 + 7 = 18, 18 + 15 = 33 and 33 + 3 = 36, which is
            // every tile, so the grid is complete only after the fourth pick.
            int[] joins = { 10, 7, 15, 3 };
            int[] region = { 11, 18, 33, 36 };
            for (int i = 0; i < picks.Length; i++)
            {
                Assert.Equal(joins[i], loader.ChangeGridToColor(picks[i]));
                // With the default step of 0.05 this runs about ten frames, giving coroutines time
                // to resume before the tiles are read.
                Engine.Run(0.5f);
                List<Hexagon> joined = Tiles(loader).Where(t => t.visited).ToList();
                Assert.Equal(region[i], joined.Count);
                Assert.All(joined, t => Assert.Equal(picks[i], t.color));
                Assert.Equal(picks[i], loader.CurrentlySelected());
                Assert.Equal(i == picks.Length - 1, loader.IsGridComplete());
            }
        }

        [Fact]
        public void RandomisingUsesOnlyTheFirstColoursAndKeepsTheStart()
        {
            GridLoader loader = Loader();
            loader.ParseLevelData("LevelData/infinite", GameMode.infinite, out _, out _);
            loader.RandomiseColorsInGrid(3);
            Engine.Step();
            // OrderBy sorts by the enum's values, so the expected order is that of HexColor, with
            // START kept on the start tile.
            Assert.Equal(new[] { HexColor.BLUE, HexColor.PURPLE, HexColor.GREEN, HexColor.START },
                Tiles(loader).Select(t => t.color).Distinct().OrderBy(c => c));

            // Growing the level gives 64 tiles, and randomising with 4 colours adds PINK to the
            // three before.
            loader.ExpandInfiniteLevel(0);
            loader.ResetVisited();
            loader.RandomiseColorsInGrid(4);
            Assert.Equal(64, Tiles(loader).Count());
            Assert.Equal(new[] { HexColor.BLUE, HexColor.PURPLE, HexColor.GREEN, HexColor.PINK, HexColor.START },
                Tiles(loader).Select(t => t.color).Distinct().OrderBy(c => c));
        }

        [Fact]
        public void AchievementsPostOnceWhenMetAndSaveTheirCounter()
        {
            Boot();
            var achievements = ServiceManager.GetService<AchievementService>();
            // The inputs are six levels, 600 tiles and two HexCombo completions. Only LEVELS_5 and
            // HEX_COMBO are reported, each once and at 100, while HexCombo's saved counter stays
            // at 1 after the duplicate.
            for (int i = 0; i < 6; i++) achievements.Increment(PlayerPreferenceKeys.TotalLevel);
            achievements.Increment(PlayerPreferenceKeys.TotalTilesTurned, 600);
            achievements.Complete(PlayerPreferenceKeys.HexCombo);
            achievements.Complete(PlayerPreferenceKeys.HexCombo);

            Assert.Equal(new[] { "ACHIEVEMENT_ID_LEVELS_5", "ACHIEVEMENT_ID_HEX_COMBO" },
                PlayGamesPlatform.ReportedProgress.Select(r => r.Key));
            Assert.All(PlayGamesPlatform.ReportedProgress, r => Assert.Equal(100.0, r.Value));
            Assert.Equal(6, PlayerPrefs.GetInt(PlayerPreferenceKeys.TotalLevel));
            Assert.Equal(1, PlayerPrefs.GetInt(PlayerPreferenceKeys.HexCombo));
            // Earning an achievement also queues an Achievement notification.
            Assert.True(ServiceManager.GetService<NotificationService>().HasNotifications(NotificationType.Achievement));

            // A second service manager leaves the first one's services in place.
            Host();
            Assert.Same(achievements, ServiceManager.GetService<AchievementService>());

            // After a restart the saved counters are read back: four more levels and 400 more
            // tiles earn only the next ones.
            Object.Destroy(GameObject.Find("Services"));
            PlayGamesPlatform.ReportedProgress.Clear();
            Host();
            for (int i = 0; i < 4; i++) ServiceManager.GetService<AchievementService>().Increment(PlayerPreferenceKeys.TotalLevel);
            ServiceManager.GetService<AchievementService>().Increment(PlayerPreferenceKeys.TotalTilesTurned, 400);
            Assert.Equal(new[] { "ACHIEVEMENT_ID_LEVELS_10", "ACHIEVEMENT_ID_TILES_1000" }, PlayGamesPlatform.ReportedProgress.Select(r => r.Key));
        }

        [Fact]
        public void ARewardIsPaidOnlyForItsOwnFinishedAd()
        {
            Boot();
            var ads = ServiceManager.GetService<AdService>();
            var paid = new List<bool>();
            Advertisement.SkipNextAd = true;
            ads.PlayRewardAd(success => paid.Add(success));
            ads.PlayRewardAd(success => paid.Add(success));
            // A later plain ad shown by the fallback network pays no reward.
            AppLovin.ShowInterstitial();
            // The interstitial adds no third entry, so each reward callback ran once.
            Assert.Equal(new[] { false, true }, paid);
        }

        [Fact]
        public void ANotificationBadgeLightsOnATimedTickAndClears()
        {
            Boot();
            Sprite idle = new Sprite(), lit = new Sprite();
            var badge = new GameObject("Badge");
            Image image = badge.AddComponent<Image>();
            var listener = badge.AddComponent<NotificationListener>();
            // The private serialized fields are set by reflection before the first Step, so Start
            // sees them.
            foreach (var (field, value) in new (string, object)[] { ("_listenType", NotificationType.Highscore), ("_idleSprite", idle), ("_notificationSprite", lit) })
                typeof(NotificationListener).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(listener, value);
            Engine.Step();
            Assert.Same(idle, image.sprite);

            ServiceManager.GetService<NotificationService>().AddNotification(NotificationType.Highscore, new NotificationDetial());
            // Adding a notification does not change the sprite at once; the badge updates on a
            // timed tick within the next 1.1 seconds of frames.
            Assert.Same(idle, image.sprite);
            Engine.Run(1.1f);
            Assert.Same(lit, image.sprite);

            // Clearing shows up only after another tick as well.
            listener.ClearNotifications();
            Engine.Run(1.1f);
            Assert.Same(idle, image.sprite);
        }

        /// <summary>A store scene with the default and animal skins; the animal skin is sold for money.</summary>
        private static (SkinManager, Skin, Skin) Store()
        {
            Boot();
            var store = new GameObject("Store");
            var manager = store.AddComponent<SkinManager>();
            manager.ProcessingPanel = new GameObject("Processing");
            // Each skin tile is a child of the store object and carries its own lock, buy button
            // and label. It is registered in manager._Skins, which is how the manager reaches it.
            Skin Tile(Skins id)
            {
                var tile = new GameObject(id.ToString());
                tile.transform.SetParent(store.transform);
                Skin skin = tile.AddComponent<Skin>();
                skin.SkinID = id;
                skin.Lock = new GameObject("Lock");
                skin._BuyButton = tile.AddComponent<Button>();
                skin.buttonText = tile.AddComponent<Text>();
                manager._Skins.Add(tile);
                return skin;
            }
            Skin standard = Tile(Skins.DEFAULT), animal = Tile(Skins.ANIMAL);
            // One frame runs Start on the store and skins, so their states are loaded before any
            // purchase.
            Engine.Step();
            return (manager, standard, animal);
        }

        [Fact]
        public void AnUnpaidPurchaseLeavesTheSkinLockedAndClosesThePanel()
        {
            var (manager, standard, animal) = Store();
            // With no payment queued the store declines, so the skin stays locked, nothing is
            // saved for it and the processing panel is hidden again.
            animal._BuyButton.onClick.Invoke();

            Assert.Equal(SkinState.Locked, animal.State);
            Assert.True(animal.Lock.activeSelf);
            Assert.Equal(SkinState.Selected, standard.State);
            Assert.Equal(0, PlayerPrefs.GetInt(SkinMapper.SkinMap[Skins.ANIMAL]));
            Assert.False(manager.ProcessingPanel.activeSelf);
            Assert.Equal((int)Skins.DEFAULT, ServiceManager.GetService<PlayerService>().SelectedSkin);
        }

        [Fact]
        public void APaidPurchaseUnlocksAndSelectsTheSkin()
        {
            var (manager, standard, animal) = Store();
            // Only the next purchase succeeds.
            StandInStore.PayNextPurchase();
            animal._BuyButton.onClick.Invoke();

            Assert.Equal(SkinState.Selected, animal.State);
            Assert.False(animal.Lock.activeSelf);
            Assert.Equal(SkinState.UnLocked, standard.State);
            Assert.Equal((int)SkinState.Selected, PlayerPrefs.GetInt(SkinMapper.SkinMap[Skins.ANIMAL]));
            // Selecting the bought skin demotes the previous selection to UnLocked, both in the
            // Skin and in PlayerPrefs.
            Assert.Equal((int)SkinState.UnLocked, PlayerPrefs.GetInt(SkinMapper.SkinMap[Skins.DEFAULT]));
            Assert.False(manager.ProcessingPanel.activeSelf);
            Assert.Equal((int)Skins.ANIMAL, ServiceManager.GetService<PlayerService>().SelectedSkin);
            // The animal purchase also counts one ACHIEVEMENT_ID_ANIMAL event.
            Assert.Equal(1UL, PlayGamesPlatform.EventCounts["ACHIEVEMENT_ID_ANIMAL"]);

            // Only that one purchase was paid: the next is declined again.
            var (_, _, again) = Store();
            again._BuyButton.onClick.Invoke();
            Assert.Equal(SkinState.Locked, again.State);
        }
    }
}
