/*
 * Runs a round of the colour-merge game from the "UI" object. Start attaches analytics and
 * achievement handlers to three private events, finds the UI manager and grid loader on
 * "Managers", and either hands control to LevelManager or loads the infinite grid. Each button
 * press recolours the grid through the grid loader, scores the changed tiles via ScoreFactory and
 * spends a move. DeductMoves then starts Win or calls GameOver. Win grows and recolours the
 * infinite grid, or fades the level out and moves on. GameOver shows a timed message first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Services;
using WeldaTix;
using grid;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace grid {
    public class GridManager : MonoBehaviour {
        public GameMode gMode;
        public AudioSource particleSound;
        public AudioSource WinTune;
        public AudioSource LoseTune;
        public ParticleSystem _winParticle;
        public ParticleSystem _2XParticle;
        public ParticleSystem _4XParticle;
        public ParticleSystem _8XParticle;

        public GameOverScreen GameOverScreen;
        public Button playAdButton;

        public delegate void BasicEventHandler( int value );

        public delegate void TileTurnHandler( int tilesTurned, int score );

        /// <summary>
        /// Raised on a win, on an infinite-mode loss, and after every scored move. The handlers are
        /// attached in Start, so these events are empty before it runs.
        /// </summary>
        private event BasicEventHandler _GameWinEvent;
        private event BasicEventHandler _GameLoseEvent;
        private event TileTurnHandler _TilesTurnedEvent;

        public GameObject winBG;

        public GameObject QuitPrompt;

        /// <summary>
        /// Drops by one per move, gains bonus moves from combos and 10 after each infinite round.
        /// Reaching 0 without a complete grid ends the game.
        /// </summary>
        public int movesRemaining;

        public int currentMove;

        public int optimalMoves;

        public int score;

        ///setting up variables used in the game 
        private UIManager uiManager;

        private LevelManager levelManager;

        private GridLoader gridLoader;

        /// <summary>
        /// Infinite-mode progression. Colours start at 3 and stop at 5, the size step starts at -1
        /// and is passed to the grid loader each time it grows, and the round count starts at 0.
        /// </summary>
        public int infiniteColorNumber;

        public int infiniteLevelSize;

        public int infiniteLevelNumber;
        public bool menuUp;

        ///screenshake variables
        public Camera camera;

        /// <summary>
        /// Seconds of shake left. It is set from defaultShakeDuration on a combo and counted down
        /// each frame by deltaTime × decreaseFactor.
        /// </summary>
        private float shakeDuration;
        private float decreaseFactor = 1.0f;
        public float shakeIntensity = 0.2f;

        public float defaultShakeDuration = 1.0f;

        /// <summary>
        /// Camera local position taken in Start; the shake offsets from it and returns to it.
        /// </summary>
        private Vector3 initialPosition;
        private System.Diagnostics.Stopwatch stopWatch;

        public bool hasPlayerWatchedAd;
        private GooglePlayService _googlePlayService;
        private AchievementService _achievementService;
        private HighscoreService _highscoreService;
        public GridControl control;

        /// <summary>
        /// Set by the lose handler and read when the game-over screen is built.
        /// </summary>
        private bool newHighScore;
        /// <summary>
        /// While true, Update stops fading selected tiles. It is set during Win and cleared
        /// whenever a grid is loaded or recoloured.
        /// </summary>
        private bool levelIsDone;

        public Text roundCompleteText;
        public Image RoundChangeBackground;
        private PlayerService _playerService;

        /// <summary>
        /// Init some vars
        /// </summary>
        public void Start() {
            _googlePlayService = ServiceManager.GetService<GooglePlayService>();
            _achievementService = ServiceManager.GetService<AchievementService>();
            _highscoreService = ServiceManager.GetService<HighscoreService>();
            _playerService = ServiceManager.GetService<PlayerService>();

            _GameWinEvent += ( value ) => {
                _achievementService.Increment( PlayerPreferenceKeys.TotalLevel, 1 );
            };

            // In infinite mode GameOver raises this with the score before starting its coroutine,
            // so newHighScore is set before it is read.
            _GameLoseEvent += ( value ) => {
                _googlePlayService.IncrementEvent( "YOUR_TOTAL_GAMES_PLAYED_EVENT_ID",
                    1 );
                Api.SendAnalyticsEvent( "Total_Games_Played" );
                _googlePlayService.PostHighscore( score );

                newHighScore = _highscoreService.UpdateScore( value );

                //A game has finished, increment pref play count
                int totalGameCount = PlayerPrefs.GetInt("TotlaGameCount", 0);
                // Counts finished games in PlayerPrefs under the same string as
                // PlayerPreferenceKeys.TotalGameCount.
                totalGameCount++;
                PlayerPrefs.SetInt("TotlaGameCount", totalGameCount);


                if( newHighScore ) {
                    ServiceManager.GetService<NotificationService>()
                        .AddNotification( NotificationType.Highscore, new NotificationDetial() );
                }

                _achievementService.Reset();
            };

            _TilesTurnedEvent += ( value, score ) => {
                _googlePlayService.IncrementEvent( "YOUR_TOTAL_TILES_TURNED_EVENT_ID",
                    ( uint )value );
                _achievementService.SetValue( PlayerPreferenceKeys.PersonalBest, score );

                // A single move changing more than 20 tiles completes the combo achievement.
                if( value > 20 ) {
                    _achievementService.Complete( PlayerPreferenceKeys.HexCombo );
                }

                _achievementService.Increment( PlayerPreferenceKeys.TotalTilesTurned,
                    value );
            };

            levelIsDone = false;

            // The grid loader is initialised here, before LevelManager.Init or the infinite load
            // uses it.
            GameObject managerObject = GameObject.Find( "Managers" );
            uiManager = managerObject.GetComponent<UIManager>();
            uiManager.InitButtons();
            gridLoader = managerObject.GetComponent<GridLoader>();
            gridLoader.init();

            currentMove = 0;

            infiniteLevelNumber = 0;
            infiniteColorNumber = 3;
            infiniteLevelSize = -1;
            initialPosition = camera.transform.localPosition;

            particleSound.volume = _playerService.SfxLevel;
            WinTune.volume = _playerService.SfxLevel;
            LoseTune.volume = _playerService.SfxLevel;

            // Non-infinite modes get their level from LevelManager, which calls back into
            // ParseLevelData.
            if( gMode != GameMode.infinite ) {
                levelManager = managerObject.GetComponent<LevelManager>();
                levelManager.Init();
            }
            else {
                LoadInfiniteFromText();
            }
            // Times the session for AnalyticsEndSess.
            stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();

            Api.SendAnalyticsEvent( "HexMerge_Start_Session" );
        }

        /// <summary>
        /// Loads the infinite layout, then has the grid loader apply infiniteColorNumber colours
        /// over it.
        /// </summary>
        private void LoadInfiniteFromText() {
            menuUp = false;
            if( winBG != null ) {
                winBG.SetActive( false );
            }
            gridLoader.ParseLevelData( "LevelData/infinite", gMode, out optimalMoves, out movesRemaining );
            gridLoader.RandomiseColorsInGrid( infiniteColorNumber );
            uiManager.SetMovesText( movesRemaining );
            levelIsDone = false;
        }

        /// <summary>
        /// Entry point for LevelManager. It loads a level file through the grid loader, which sets
        /// optimalMoves and movesRemaining, and reopens play.
        /// </summary>
        public void ParseLevelData( string path ) {
            menuUp = false;
            if( winBG != null ) {
                winBG.SetActive( false );
            }
            gridLoader.ParseLevelData( path, gMode, out optimalMoves, out movesRemaining );
            uiManager.SetMovesText( movesRemaining );
            levelIsDone = false;
        }

        // Update is called once per frame
        public void Update() {
            if( !levelIsDone ) {
                gridLoader.FadeSelectedTiles();
            }
            HandleScreenShake();

            // Escape toggles the quit prompt rather than leaving the scene.
            if( Input.GetKeyDown( KeyCode.Escape ) ) {
                if( QuitPrompt.activeInHierarchy ) {
                    QuitPrompt.SetActive( false );
                }
                else {
                    QuitPrompt.SetActive( true );
                }
            }
        }

        /// <summary>
        /// During an active shake, each frame moves the camera to a random point within
        /// shakeIntensity of its rest position. With the defaults, a 1.0 second shake lasts about 1
        /// second of frames, after which the camera snaps back.
        /// </summary>
        private void HandleScreenShake() {
            if( shakeDuration > 0 ) {
                camera.transform.localPosition = initialPosition + Random.insideUnitSphere * shakeIntensity;

                shakeDuration -= Time.deltaTime * decreaseFactor;
            }
            else {
                shakeDuration = 0f;
                camera.transform.localPosition = initialPosition;
            }
        }

        /// <summary>
        /// Process a players score 
        /// </summary>
        /// <param name="tilesJoined"></param>
        public void ProcessScore( int tilesJoined ) {
            // Scoring runs before DeductMoves, so bonus moves from this move count toward the
            // check that follows. For example, 1 move left and 30 tiles gives +2 moves, then −1,
            // leaving 2 and the game continues.
            ScoreDetail details = ScoreFactory.For( tilesJoined );
            score += details.Score;
            uiManager.SetScoreText( score );
            movesRemaining += details.ExtraMoves;
            if( details.Multiplier > 1 ) {
                // The shake only runs when the control setting allows it; the particles and sound
                // play regardless.
                if( control == GridControl.All || control == GridControl.ComboScreenShake ) {
                    shakeDuration = defaultShakeDuration;
                }

                switch( details.Multiplier ) {
                    case 2:
                        _2XParticle.Play();
                        particleSound.Play();
                        break;
                    case 4:
                        _4XParticle.Play();
                        particleSound.Play();
                        break;
                    case 8:
                        _8XParticle.Play();
                        particleSound.Play();
                        break;
                }
            }
            // Reports the tiles changed and the running total to the analytics and achievement
            // handler.
            _TilesTurnedEvent( tilesJoined, score );
        }

        /// <summary>
        /// When a button covers a colored tile trigger this event
        /// </summary>
        /// <param name="color"></param>
        public void HandleButtonPress( HexColor color ) {
            // Choosing the colour already selected is ignored and costs no move.
            if( gridLoader.selectedColor == color ) {
                return;
            }

            int numberOfBlocksChanged = gridLoader.ChangeGridToColor( color );
            ProcessScore( numberOfBlocksChanged );
            DeductMoves();

            currentMove++;
            uiManager.SetMovesText( movesRemaining );
        }

        /// <summary>
        /// Deducts the users moves left, then checks whether the grid is complete or the moves have run out
        /// </summary>
        public void DeductMoves() {
            // Completion is checked before the decrement and takes priority. With 1 move left,
            // completing the grid starts Win even though moves reach 0.
            bool isGridComplete = gridLoader.IsGridComplete();
            movesRemaining -= 1;

            if( isGridComplete ) {
                StartCoroutine( Win() );
                return;
            }
            if( movesRemaining <= 0 ) {
                GameOver();
            }
        }

        public void GameOver() {
            AnalyticsEndSess();
            LoseTune.Play();
            menuUp = true;
            // Only infinite mode records the loss; the tutorial just restarts its scene after the
            // message.
            if( gMode == GameMode.infinite ) {
                _GameLoseEvent.Invoke( score );
            }
            StartCoroutine( GameOverWait() );
            uiManager.DisableUI = true;
        }

        public IEnumerator GameOverWait() {
            // Both branches show the message for 2 seconds first; other modes do nothing here.
            if( gMode == GameMode.infinite ) {
                ShowRoundCompleteText( "GameOver" );
                yield return new WaitForSeconds( 2 );
                GameOverScreen.Activate( new GameOverDetail {
                    score = score,
                    newHighscore = newHighScore
                } );
                gridLoader.HideGrid();
            }
            if( gMode == GameMode.tutorial ) {
                ShowRoundCompleteText( "Lets try Again" );
                yield return new WaitForSeconds( 2 );
                SceneManager.LoadScene( ( int )Scenes.TutorialLevel );
                gridLoader.HideGrid();

            }



        }

        public void ResetLevel() {
            Api.SendAnalyticsEvent( "HexMerge_Infinite_Restart" );
            SceneManager.LoadScene( ( int )Scenes.InfiniteMode );
        }

        /// <summary>
        /// Called from Win after a finished level. In level modes it advances LevelManager;
        /// otherwise it reloads the infinite layout.
        /// </summary>
        public void Continue() {
            if( gMode != GameMode.infinite ) {
                levelManager.NextLevel();
            }
            else {
                LoadInfiniteFromText();
            }
        }

        /// <summary>
        /// Locks input and tile fading for the 2-second pause, and unlocks input at the end of
        /// either branch.
        /// </summary>
        private IEnumerator Win() {
            uiManager.ResetYellowBar();
            levelIsDone = true;
            uiManager.DisableUI = true;
            menuUp = true;
            gridLoader.ResetAlpha();
            particleSound.Play();
            WinTune.Play();
            _winParticle.Play();
            infiniteLevelNumber++;
            _GameWinEvent( 0 );
            if( gMode == GameMode.infinite ) {
                // The text shows the number of the next round, so after the first win it reads
                // Round 2.
                ShowRoundCompleteText( $"Round {infiniteLevelNumber + 1}" );
                // Rounds are counted after the increment. Rounds 3, 6 and 9 grow the grid, and
                // other even rounds add a colour until there are 5. For example, round 2 gives 4
                // colours, round 4 gives 5, and round 6 grows the grid instead.
                if( infiniteLevelNumber % 3 == 0 ) {
                    infiniteLevelSize++;
                    gridLoader.ExpandInfiniteLevel( infiniteLevelSize );
                }
                else if( infiniteLevelNumber % 2 == 0 && infiniteColorNumber < 5 ) {
                    infiniteColorNumber++;
                }
                gridLoader.ResetVisited();

                yield return new WaitForSeconds( 2 );
                movesRemaining += 10;
                uiManager.SetMovesText( movesRemaining );
                // The pink and orange buttons are enabled once the 4th and 5th colours come into
                // play.
                if( infiniteColorNumber == 4 ) {
                    uiManager.SetPinkActive();
                }
                if(infiniteColorNumber == 5)
                {
                    uiManager.SetOrangeActive();
                }
                gridLoader.RandomiseColorsInGrid( infiniteColorNumber );
                levelIsDone = false;
            }
            else {
                gridLoader.FadeGrid();
                yield return new WaitForSeconds( 2 );
                gridLoader.HideGrid();
                gridLoader.ClearLevel();
                Continue();
            }
            uiManager.DisableUI = false;
        }
        //method that kicks off coroutines to fade images/text on screen for level changes
        public void ShowRoundCompleteText(string text)
        {
            roundCompleteText.text = text;
            StartCoroutine(FadeTextInthenOut());
            StartCoroutine(FadeImageInthenOut());
        }

        private IEnumerator FadeImageInthenOut()
        {
            // col is a local copy. Its alpha rises at 1 per second up to 0.75 (about 0.75
            // seconds), holds for 1 second, then falls back to 0. The background's own colour is
            // only written, never reread.
            Color col = RoundChangeBackground.color;
            col.a = 0f;
            while (col.a < 0.75f)
            {
                RoundChangeBackground.color = new Color(col.r, col.g, col.b, col.a += Time.deltaTime / 1f);
                yield return null;
            }

            yield return new WaitForSeconds(1f);

            while (col.a > 0f)
            {
                RoundChangeBackground.color = new Color(col.r, col.g, col.b, col.a -= Time.deltaTime / 1f);
                yield return null;
            }
        }

        private IEnumerator FadeTextInthenOut()
        {
            // Same pattern for the text: it rises to full alpha and falls straight back with no
            // hold, about 2 seconds in all.
            Color col = roundCompleteText.color;
            col.a = 0f;
            while (col.a < 1f)
            {
                roundCompleteText.color = new Color(col.r, col.g, col.b, col.a += Time.deltaTime / 1f);
                yield return null;
            }

            while (col.a > 0f)
            {
                roundCompleteText.color = new Color(col.r, col.g, col.b, col.a -= Time.deltaTime / 1f);
                yield return null;
            }
        }

        public void AnalyticsEndSess() {
            // Stops the stopwatch started in Start and sends the elapsed milliseconds.
            stopWatch.Stop();
            Dictionary<string, object> data = new Dictionary<string, object>() {
                { "Time", stopWatch.ElapsedMilliseconds } };
            Api.SendAnalyticsEvent( "HexMerge_End_Session", data );
        }

        /// <summary>
        /// Reapplies the player's effects level to the three audio sources, as Start does, after
        /// the setting changes.
        /// </summary>
        public void ResetSfxVolumes() {
            particleSound.volume = _playerService.SfxLevel;
            WinTune.volume = _playerService.SfxLevel;
            LoseTune.volume = _playerService.SfxLevel;
        }
    }
}
