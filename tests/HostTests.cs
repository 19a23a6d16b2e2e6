/*
 * Drives the game end to end through a Host that takes text commands (click, wait, escape, slider,
 * toggle) and renders the active scene as text. Each test checks scene names, rendered lines,
 * PlayerPrefs, services and Play Games records. Each test begins with Start, which resets the
 * engine and cache and seeds the random generator, and can mark the tutorial done so the host
 * opens on the main menu. Do needs every command to succeed, while PlayUntil ignores replies and
 * loops on a predicate. The shared "engine" collection keeps xUnit from running these tests in
 * parallel with the other tests in that collection.
 */
using System;
using System.Linq;
using Assets.Scripts.Services;
using GooglePlayGames;
using grid;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Xunit;

namespace Tests
{
    /// <summary>Each job of the game, driven through the example host's scenes and commands.</summary>
    [Collection("engine")]
    public class HostTests
    {
        private static Host Start(bool tutorialDone = true)
        {
            // Resets the engine and clears the SDK cache first, so engine state and batch files
            // from an earlier test do not carry over.
            Batches.Fresh();
            // A fixed seed makes random board content repeat from run to run, so the exact scores,
            // move counts and colour orders asserted below hold.
            UnityEngine.Random.InitState(7);
            // Set before the Host is built, because the first scene is already active when Start
            // returns: with the flag the tests see MainMenu, without it Tutorial.
            if (tutorialDone) PlayerPrefs.SetInt(PlayerPreferenceKeys.TutorialComplete, 1);
            return new Host();
        }

        /// <summary>
        /// Read fresh on each access, so it follows every scene load.
        /// </summary>
        private static string Scene { get { return SceneManager.GetActiveScene().name; } }

        /// <summary>
        /// Looked up on each access, so it always sees the grid of the scene loaded now rather than
        /// one from an earlier scene.
        /// </summary>
        private static GridManager Grid { get { return GameObject.Find("UI").GetComponent<GridManager>(); } }

        private static void Do(Host host, params string[] commands)
        {
            // Execute replies with an empty string on success and an error text otherwise, such as
            // "no active button ContinueForAd", so comparing with "" fails the test on any refused
            // command and shows its message.
            foreach (string command in commands) Assert.Equal("", host.Execute(command));
        }

        /// <summary>Presses the given colours in turn, skipping locked ones, until the condition holds.</summary>
        private static void PlayUntil(Host host, Func<bool> done, params string[] colours)
        {
            // The condition is checked before every press, so a condition already true presses
            // nothing.
            for (int i = 0; !done(); i++)
            {
                // Caps the loop at 200 steps so a game that never reaches the condition fails
                // instead of hanging.
                Assert.True(i < 200, "the game did not get there");
                // Cycles by index modulo the count: with "Blue", "Green" the presses go Blue,
                // Green, Blue, and so on.
                string colour = colours[i % colours.Length];
                // The check is on rendered text such as "(Pink)"; unlike Do, the reply of Execute
                // is not checked, so a refused press only costs one step.
                if (!host.Screen().Contains("(" + colour + ")")) host.Execute("click " + colour);
                // Runs 0.3 seconds of game time between presses before the condition is read
                // again.
                host.Execute("wait 0.3");
            }
        }

        [Fact]
        public void AFreshStartBringsUpEveryServiceAndGoesToTheTutorial()
        {
            Host host = Start(tutorialDone: false);

            // Reads ServiceManager's private static _hostedServices dictionary by reflection to
            // count the registered services; renaming that field breaks this line.
            var services = (System.Collections.IDictionary)typeof(ServiceManager).GetField("_hostedServices", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            Assert.Equal(13, services.Count);
            Assert.Equal("Tutorial", Scene);
            // The music status is the screen's last line, so EndsWith checks the main theme
            // playing at volume 0.50.
            Assert.EndsWith("Music: Main_Theme_Loop playing at 0.50", host.Screen());
            // Fails the test if no batch holds the load event within the limit WaitFor passes to
            // Engine.RunUntil.
            Batches.WaitFor("HexMerge_Load_Game");
        }

        [Fact]
        public void TheMainMenuReachesEveryScreenShowsBadgesAndQuits()
        {
            Host host = Start();
            Assert.Equal("MainMenu", Scene);
            // Each route is a menu button, the scene it must open, and the commands that lead
            // back, joined by "|" when there are several, as Infinite needs escape and then the
            // quit confirmation.
            var routes = new[] { ("Levels", "LevelSelection", "click Back"), ("Infinite", "Infinite", "escape|click QuitYes"),
                ("Store", "Store", "click Back"), ("Settings", "Settings", "escape"), ("Tutorial", "Tutorial", "click SkipTutorial") };
            foreach (var (button, scene, back) in routes)
            {
                Do(host, "click " + button);
                Assert.Equal(scene, Scene);
                // Split turns "escape|click QuitYes" into two commands; a single command becomes a
                // one-element array.
                Do(host, back.Split('|'));
                Assert.Equal("MainMenu", Scene);
            }

            Do(host, "click Achievements", "click Leaderboard");
            // Neither button changes scene; the platform records each UI shown, the leaderboard
            // with its id appended after a colon.
            Assert.Equal(new[] { "achievements", "leaderboard:" + GPGSIds.leaderboard_high_scores_hexmerge }, PlayGamesPlatform.ShownUIs);
            Assert.DoesNotContain("ProcessingPanel", host.Screen());

            // The achievement and the high score notification are raised through the services
            // directly, not through play.
            ServiceManager.GetService<AchievementService>().Complete(PlayerPreferenceKeys.HexCombo);
            ServiceManager.GetService<NotificationService>().AddNotification(NotificationType.Highscore, new NotificationDetial());
            // Runs 1.2 seconds of frames so the badges can pick up the new notifications before
            // the screen is read.
            Do(host, "wait 1.2");
            Assert.Contains("AchievementBadge: notification", host.Screen());
            Assert.Contains("HighscoreBadge: notification", host.Screen());
            // Clicking a badge returns it to idle; only the achievement badge is checked
            // afterwards.
            Do(host, "click AchievementBadge", "wait 1.2");
            Assert.Contains("AchievementBadge: idle", host.Screen());

            // Escape on the main menu quits, which the host records in Quit.
            Do(host, "escape");
            Assert.True(host.Quit);
        }

        [Fact]
        public void TheLevelCarouselMovesWithItsIndicatorAndSendsToTheLevel()
        {
            Host host = Start();
            Do(host, "click Levels");
            // The indicator has one star per step reached out of four, and the carousel opens on
            // the beginner set.
            Assert.Contains("Level: BeginnerLevels  indicator: *---", host.Screen());
            // Three presses reach the fourth set; the fourth press leaves it there, so the
            // carousel stops at its end instead of wrapping back to "*---".
            Do(host, "click Right", "click Right", "click Right", "click Right");
            Assert.Contains("Level: ExpertLevels  indicator: ****", host.Screen());
            // From the fourth set, two Left presses land on the second, IntermediateLevels, shown
            // as "**--".
            Do(host, "click Left", "click Left");
            Assert.Contains("Level: IntermediateLevels  indicator: **--", host.Screen());
            Do(host, "click Play");
            Assert.Equal("Intermediate", Scene);
        }

        [Fact]
        public void LevelModeFloodsScoresMovesOnAndEndsWithoutMoves()
        {
            Host host = Start();
            // Play with the carousel unmoved opens the first set; the one second wait lets level 1
            // appear.
            Do(host, "click Levels", "click Play", "wait 1");
            Assert.Contains("LevelText: Level 1", host.Screen());
            // On the seeded board one Purple press leaves 6 moves and a score of 110.
            Do(host, "click Purple");
            Assert.Contains("MovesText: 6", host.Screen());
            Assert.Contains("ScoreText: 110", host.Screen());
            // These three presses finish level 1, and the 2.5 second wait covers the move to level
            // 2.
            Do(host, "click Blue", "click Green", "click Purple", "wait 2.5");
            Assert.Contains("LevelText: Level 2", host.Screen());

            // Alternates Blue and Green until the grid reports no moves left.
            PlayUntil(host, () => Grid.movesRemaining <= 0, "Blue", "Green");
            // Once out of moves the board takes no input: a further press leaves the rendered
            // screen exactly as it was.
            string ended = host.Screen();
            host.Execute("click Purple");
            Assert.Equal(ended, host.Screen());
            Assert.True(Grid.LoseTune.isPlaying);
        }

        [Fact]
        public void InfiniteModeGrowsEndsSavesTheHighScoreContinuesRestartsAndQuits()
        {
            Host host = Start();
            Do(host, "click Infinite", "wait 1");
            // Plays Blue and Purple until the game-over panel with the final score appears.
            PlayUntil(host, () => host.Screen().Contains("FinalScore"), "Blue", "Purple");
            // The score at game over is the value saved locally, reported to Play Games and
            // flagged by a high score notification below.
            int score = Grid.score;
            Assert.Contains("NewHighScore: New High Score!", host.Screen());
            Assert.Equal(score, PlayerPrefs.GetInt(PlayerPreferenceKeys.LocalHighScore));
            Assert.Contains(PlayGamesPlatform.ReportedScores, s => s.Value == score);
            Assert.True(ServiceManager.GetService<NotificationService>().HasNotifications(NotificationType.Highscore));

            // A skipped ad leaves the game-over screen up, and the continue can be tried again.
            UnityEngine.Advertisements.Advertisement.SkipNextAd = true;
            // With SkipNextAd set, this continue is refused and the game-over panel stays up.
            Do(host, "click ContinueForAd");
            Assert.Contains("FinalScore", host.Screen());
            // The second try completes the ad and resumes the game with 5 moves.
            Do(host, "click ContinueForAd");
            Assert.Equal(5, Grid.movesRemaining);
            PlayUntil(host, () => host.Screen().Contains("FinalScore"), "Blue", "Purple");
            // After the second game over the continue button is no longer active, so Execute is
            // called directly to read its error text instead of going through Do.
            Assert.Equal("no active button ContinueForAd", host.Execute("click ContinueForAd"));

            // Restart sets the score back to 0 and shows Pink locked again.
            Do(host, "click Restart", "wait 1");
            Assert.Equal(0, Grid.score);
            Assert.Contains("(Pink)", host.Screen());
            // Pink is in the rotation but skipped while it is shown locked, until round 4 is
            // reached.
            PlayUntil(host, () => Grid.infiniteLevelNumber == 4, "Blue", "Purple", "Green", "Pink");
            Do(host, "wait 2.5");
            Assert.DoesNotContain("RoundText", host.Screen());
            // By round 4 the loader's levelGrid has grown to 8 entries, Pink is unlocked and more
            // than 10 moves are left.
            Assert.Equal(8, GameObject.Find("Managers").GetComponent<GridLoader>().levelGrid.Length);
            Assert.DoesNotContain("(Pink)", host.Screen());
            Assert.True(Grid.movesRemaining > 10);

            // Quitting mid-game needs the confirmation before MainMenu comes back.
            Do(host, "escape", "click QuitYes");
            Assert.Equal("MainMenu", Scene);
            Batches.WaitFor("HexMerge_Infinite_Quit");
            // Restart was pressed earlier in this test, so its analytics event must also be in a
            // batch file.
            Assert.Contains(Batches.Read("analytics/"), e => (string)e["event"]["type"] == "HexMerge_Infinite_Restart");
        }

        [Fact]
        public void TheTutorialTeachesSavesResumesAndUnlocksItsAchievement()
        {
            Host host = Start(tutorialDone: false);
            // The wait lets the first tutorial level, its text and its board appear.
            Do(host, "wait 1.6");
            string screen = host.Screen();
            Assert.Contains("TutorialText: Tap blue", screen);
            // Board rows render as space-separated letters and dots, one per cell.
            Assert.Contains(" b b . . .", screen);
            // One Blue press clears level 1; TutorialProgress then holds 1, the point the tutorial
            // resumes from.
            Do(host, "click Blue", "wait 2.5");
            Assert.Contains("LevelText: Level 2", host.Screen());
            Assert.Equal(1, PlayerPrefs.GetInt(PlayerPreferenceKeys.TutorialProgress));

            // After quitting and 2 seconds the active scene is Tutorial again, reopened at the
            // saved level 2 with its own text and board.
            Do(host, "escape", "click QuitYes", "wait 2");
            Assert.Equal("Tutorial", Scene);
            screen = host.Screen();
            Assert.Contains("LevelText: Level 2", screen);
            Assert.Contains("TutorialText: Each tap", screen);
            Assert.Contains(" g p b p g", screen);

            // The shortest solutions of the shipped tutorial levels 2 to 5; level 4 locks its buttons for 3 seconds.
            string[] solutions = { "Green Purple Blue", "Orange Green Blue Pink Green Purple Orange",
                "wait:3.2 Green Orange Blue Purple Pink Orange Green Blue", "Pink Purple Blue Pink Blue Purple Orange Green Pink" };
            foreach (string solution in solutions)
            {
                // Each word becomes a click, and a token such as "wait:3.2" becomes "wait 3.2" to
                // sit out level 4's locked buttons; Do fails the test if any press is refused.
                Do(host, solution.Split(' ').Select(c => c.StartsWith("wait:") ? "wait " + c.Substring(5) : "click " + c).ToArray());
                // Time for the level-complete transition before the next level's solution starts.
                Do(host, "wait 2.5");
            }
            // After level 5 the tutorial hands over to Infinite, sets the complete flag and
            // reports the tutorial achievement.
            Do(host, "wait 3");
            Assert.Equal("Infinite", Scene);
            Assert.Equal(1, PlayerPrefs.GetInt(PlayerPreferenceKeys.TutorialComplete));
            Assert.Contains(PlayGamesPlatform.ReportedProgress, p => p.Key == "ACHIEVEMENT_ID_TUTORIAL");
        }

        [Fact]
        public void TheStoreUnlocksByAdRefusesUnpaidPurchasesAndSelectsSkins()
        {
            Host host = Start();
            Do(host, "click Store");
            Assert.Contains("Skin_DEFAULT: Selected", host.Screen());

            // NEON is selected at once, with no ad or payment.
            Do(host, "click Skin_NEON");
            Assert.Contains("Skin_NEON: Selected", host.Screen());
            Do(host, "click Skin_PLATFORM");
            // Selecting each of these skins increments its Play Games event once; the tuple
            // compares both counts in one assert.
            Assert.Equal((1UL, 1UL), (PlayGamesPlatform.EventCounts["ACHIEVEMENT_ID_NEON"], PlayGamesPlatform.EventCounts["ACHIEVEMENT_ID_PLATFORM"]));
            // PLATFORM is unlocked by watching an ad, so the test waits for the ad's analytics
            // event.
            Batches.WaitFor("HexMerge_Store_Ad_Platform");
            // DEFAULT is no longer selected but stays unlocked.
            Assert.Contains("Skin_DEFAULT: UnLocked", host.Screen());
            // Without a paid purchase ANIMAL stays locked, and no processing panel is left up.
            Do(host, "click Skin_ANIMAL");
            Assert.Contains("Skin_ANIMAL: Locked", host.Screen());
            Assert.DoesNotContain("ProcessingPanel", host.Screen());

            // Makes the next purchase succeed.
            StandInStore.PayNextPurchase();
            Do(host, "click Skin_ANIMAL");
            Assert.Contains("Skin_ANIMAL: Selected", host.Screen());
            // Selecting ANIMAL switches the music to its theme, and going back to DEFAULT restores
            // the main theme.
            Assert.Contains("Music: AnimalTheme playing", host.Screen());
            Do(host, "click Skin_DEFAULT");
            // The default of -1 makes a missing key fail the comparison with DEFAULT's value.
            Assert.Equal((int)Skins.DEFAULT, PlayerPrefs.GetInt(PlayerPreferenceKeys.SelectedSkin, -1));
            Assert.Contains("Music: Main_Theme_Loop playing", host.Screen());

            Do(host, "click Back");
            Assert.Equal("MainMenu", Scene);
        }

        [Fact]
        public void SettingsSaveAndApplyVolumesAndMutesSignInAndGoBack()
        {
            Host host = Start();
            Do(host, "click Settings");
            // Found once before the changes, so its play count adds up across the slider and both
            // toggles.
            AudioSource testEffect = GameObject.Find("TestEffect").GetComponent<AudioSource>();

            // The music slider sets the playing volume to 0.30 and saves it under SoundLevel.
            Do(host, "slider MusicVolume 0.3");
            Assert.EndsWith("at 0.30", host.Screen());
            Assert.Equal(0.3f, PlayerPrefs.GetFloat(PlayerPreferenceKeys.SoundLevel));
            // Muting sets the music slider to 0.00 and the playing music to volume 0.00.
            Do(host, "toggle MuteMusic on");
            Assert.Contains("MusicVolume = 0.00", host.Screen());
            Assert.EndsWith("at 0.00", host.Screen());

            // The sfx slider sets the test effect's volume to 0.2 and plays it once.
            Do(host, "slider SfxVolume 0.2");
            Assert.Equal((0.2f, 1), (testEffect.volume, testEffect.timesPlayed));
            Do(host, "toggle MuteSfx on");
            Assert.Equal(0f, PlayerPrefs.GetFloat(PlayerPreferenceKeys.SfxLevel));
            // Unmuting puts the slider at 0.50, not the 0.2 set before, and plays the effect a
            // second time.
            Do(host, "toggle MuteSfx off");
            Assert.Contains("SfxVolume = 0.50", host.Screen());
            Assert.Equal(2, testEffect.timesPlayed);

            // Sign-in leaves no processing panel showing.
            Do(host, "click SignIn");
            Assert.DoesNotContain("ProcessingPanel", host.Screen());
            Do(host, "escape");
            Assert.Equal("MainMenu", Scene);
        }
    }
}
