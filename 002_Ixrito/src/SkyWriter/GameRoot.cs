/*
 * Runs one play session of the drawing scene as a state machine that advances one step per frame
 * in Update. Button, menu, grid, screenshot, share and score-sync callbacks only raise bool flags,
 * and the state that owns a flag reads and clears it, so a flag raised while another state is
 * active waits until a state that checks it comes round. The main path goes from Go through store
 * loading, menu creation, the loading camera and the ready screen to play in IDLE, then on
 * completion holds for one second, takes a screenshot, checks accuracy and either shows the failed
 * menu or saves and shows the complete menu. Overlay menus set Time.timeScale to 0 and every way
 * back to play sets it to 1, as does leaving through RELOADING or LOADING_MAIN_MENU. SessionData,
 * LocalData and the persisted SyncData are read and written along the way.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Ixrito.UI;
using static Ixrito.Language.Texts;
using Ixrito.GPG;
using UnityEngine.Analytics;
using Ixrito.Graphics;
using Ixrito.ResourceManagement;
using Ixrito.Persistence;
using SkyWriter.Controls;
using Ixrito.Language;
using Ixrito.Core;

namespace SkyWriter
{
    /// <summary>
    /// Does nothing until Go is called; after that every transition happens inside Update, and the
    /// menus, event subscriptions and tutorial state are created by the early states, not in Awake
    /// or Start.
    /// </summary>
    public class GameRoot : MonoBehaviour
    {
        /// <summary>
        /// Read from SessionData.GameMode. TRACE starts the grid, shows the timer, bonus items and
        /// hard-mode badge and uses the level's background; FREE_FORM shows its own HUD and the
        /// background picked in SessionData.Background.
        /// </summary>
        public enum GAME_MODE
        {
            TRACE,
            FREE_FORM
        };

        /// <summary>
        /// OnButton casts the raw int id from each Touch and from the final result menu to this
        /// enum, so ids match by position: PAUSE is 0 and BACK is 5. Reordering the members changes
        /// which flag a given button raises.
        /// </summary>
        private enum BUTTONS
        {
            PAUSE,
            SMOKE_TOGGLE,
            START,
            TRAILS_MENU,
            SHARE,
            BACK
        };

        /// <summary>
        /// RELOADING, LOADING_MAIN_MENU, SHOWING_SHARE_MENU, ANIMATING_LEVEL_COMPLETE and
        /// RETURNING_FROM_SYNC act without waiting on any flag, so each lasts a single frame before
        /// moving on.
        /// </summary>
        private enum STATE
        {
            LIMBO,
            LOADING_STORE,
            INITIALIZING,
            SHOWING_READY_TO_PLAY,
            IDLE,
            SHOWING_PAUSE_MENU,
            SHOWING_TRAIL_MENU,
            LOADING_IN,
            LOADING_OUT,
            SHOWING_LEVEL_COMPLETE,
            SHOWING_LANGUAGE_MENU,
            SHOWING_SHARE_MENU,
            WAITING_FOR_SHARE,
            SHARING_COMPLETE,
            SCORE_SYNCING,
            RETURNING_FROM_SYNC,
            CHECKING_ACCURACY,
            SHOWING_CONTRACT_FAILED,
            TAKING_SCREENSHOT,
            ANIMATING_LEVEL_COMPLETE,
            HOLDING_LEVEL_COMPLETE,
            SHOWING_COMPLETED_LEVEL,
            RELOADING,
            LOADING_MAIN_MENU
        };

        /// <summary>
        /// SerializeField exposes the current state in the Unity inspector; it starts in LIMBO,
        /// where only the Go flag is read.
        /// </summary>
        [SerializeField]
        STATE _state = STATE.LIMBO;

        /// <summary>
        /// Remembers which state opened the share flow. WAITING_FOR_SHARE routes on it: IDLE goes
        /// to SHARING_COMPLETE, SHOWING_LEVEL_COMPLETE and SHOWING_COMPLETED_LEVEL return to those
        /// views; any other value clears the completion flag and stays waiting.
        /// </summary>
        STATE _shareReturnState = STATE.LIMBO;

        [SerializeField]
        StoreManager _storeManager;
        [SerializeField]
        SmokeStore _smokeStore;
        [SerializeField]
        SmokeSwitcher _smokeSwitcher;
        [SerializeField]
        Transform _menuRoot;
        [SerializeField]
        LoadingGameCamera _loading;
        [SerializeField]
        BackgroundSelector _backgroundSelector;
        [SerializeField]
        MultiLanguageText _tutorialMessage;
        [SerializeField]
        GameObject _tutorialControlMessage;

        [SerializeField]
        GameObject _smokeOnGraphics;
        [SerializeField]
        GameObject _smokeOffGraphics;

        [SerializeField]
        AccuracyProgressUI _accuracyProgress;
        [SerializeField]
        ScreenShot _screenshot;

        [SerializeField]
        GameObject _timeContainer;
        [SerializeField]
        TextMesh _time;
        [SerializeField]
        TextMesh _timeShadow;

        [SerializeField]
        LevelSelectMenuItem _hardLevel;

        [SerializeField]
        FinishMarker _finishMarker;

        /// <summary>
        /// Set by RELOADING or LOADING_MAIN_MENU one frame before LOADING_OUT passes it to
        /// SceneManager.LoadScene.
        /// </summary>
        string _sceneToLoad = string.Empty;

        /// <summary>
        /// Both are Time.timeSinceLevelLoad readings, which follow scaled time, so the spans spent
        /// under timeScale 0 in menus do not add to the elapsed time. The start is taken when START
        /// is pressed; the end is refreshed every idle frame and frozen once the level completes.
        /// </summary>
        float _startTime;
        float _endTime;

        /// <summary>
        /// Absolute deadline in Time.timeSinceLevelLoad seconds, one second after completion;
        /// HOLDING_LEVEL_COMPLETE waits for it.
        /// </summary>
        float _timeToTakeScreenShot;

        //events
        bool _go;
        /// <summary>
        /// Flags raised by the callbacks and consumed by Update. Each is cleared by the state that
        /// acts on it; ResetEvents also clears most of them when a menu opens or closes so a press
        /// meant for one screen does not trigger the next.
        /// </summary>
        bool _pause;
        bool _resume;

        bool _mainMenu;
        bool _restart;
        bool _complete;
        bool _continue;
        bool _smokeToggle;
        bool _start;
        bool _options;
        bool _facebook;
        bool _back;
        bool _language;
        bool _languageChanged;
        bool _showSmokeMenu;
        bool _share;
        bool _shareComplete;
        bool _showFinalDrawing;
        /// <summary>
        /// Raised by OnScoreSyncDone after a reporter sync, or set directly in CHECKING_ACCURACY
        /// when Play Games is not authenticated, so SCORE_SYNCING passes either way.
        /// </summary>
        bool _scoreSyncDone;

        /// <summary>
        /// Cleared just before the screenshot is requested, so only the callback for that request
        /// moves TAKING_SCREENSHOT on.
        /// </summary>
        bool _screenShotTaken;

        /// <summary>
        /// Each Touch reports its id through OnUp to OnButton. The subscriptions are made only when
        /// LOADING_IN finishes, so taps before that raise no flags.
        /// </summary>
        [SerializeField]
        Ixrito.UI.Touch[] _buttons;

        [SerializeField]
        PauseMenu _pauseMenu;
        [SerializeField]
        LevelCompleteMenu _completeMenu;
        [SerializeField]
        ContractFailedMenu _failedMenu;
        [SerializeField]
        FinalResultMenu _finalResultMenu;

        [SerializeField]
        GameObject _intro;
        [SerializeField]
        GameObject _hud;
        [SerializeField]
        ShareMenu _shareMenu;

        [SerializeField]
        GameObject _freeFormHud;

        [SerializeField]
        SmokeGrid _game;
        [SerializeField]
        SmokeLevel _level;
        [SerializeField]
        Player _player;
        /// <summary>
        /// Not serialized: both menus are instantiated from Resources in INITIALIZING and are null
        /// before that state completes.
        /// </summary>
        LanguageMenu _languageMenu;
        TrailMenu _trailMenu;

        [SerializeField]
        ControlSwitcher _controlSwitcher;

        AsyncOperation _optionsSceneLoad;

        [SerializeField]
        Camera _uiCamera;

        [SerializeField]
        Camera _loadingOutCamera;

        [SerializeField]
        GPGScoreReporter _scoreReporter;

        [SerializeField]
        GameObject _moneyContainer;

        /// <summary>
        /// Raised by the trail menu's events and read only in SHOWING_TRAIL_MENU, where each one
        /// reapplies the smoke.
        /// </summary>
        bool _trailSelected;
        bool _trailBought;

        /// <summary>
        /// Built in LOADING_STORE from the loaded SyncData tutorial data, then used for the
        /// free-form step in LOADING_IN and for level steps in DoComplete.
        /// </summary>
        Tutorial _tutorial;

        /// <summary>
        /// Public entry point. Only LIMBO reads the flag, so calls after the session has started
        /// have no effect.
        /// </summary>
        public void Go()
        {
            _go = true;
        }

        /// <summary>
        /// Leaves _start, _showSmokeMenu, _showFinalDrawing, _trailSelected, _trailBought,
        /// _screenShotTaken and _scoreSyncDone untouched; those are cleared only by the states that
        /// consume them.
        /// </summary>
        void ResetEvents()
        {
            _go = false;
            _pause = false;
            _resume = false;

            _restart = false;
            _mainMenu = false;
            _complete = false;
            _continue = false;
            _smokeToggle = false;
            _back = false;
            _language = false;
            _languageChanged = false;

            _shareComplete = false;
            _share = false;
        }

        /// <summary>
        /// Each case tests its flags in an if/else chain, so at most one transition happens per
        /// frame and the chain order sets precedence when several flags are up together; in IDLE,
        /// pause beats share, which beats the trail menu, the smoke toggle and completion.
        /// </summary>
        void Update()
        {
            switch (_state)
            {
                case STATE.LIMBO:
                    {
                        if (_go)
                        {
                            _go = false;
                            // Starts the store; LOADING_STORE polls IsReady every frame until it
                            // reports true.
                            _storeManager.Go();
                            _state = STATE.LOADING_STORE;
                        }
                        break;
                    }
                case STATE.LOADING_STORE:
                    {
                        if (_storeManager.IsReady())
                        {
                            // All these subscriptions are made once, here, after the store is
                            // ready; the grid's OnComplete is what raises the completion flag read
                            // in IDLE.
                            _screenshot.OnScreenShotTaken += OnScreenShotTaken;
                            _game.OnComplete += OnComplete;

                            //load data
                            PersistenceManager<SyncData>.Load();
                            // Load has to come first, as the Tutorial below is initialised from
                            // PersistenceManager<SyncData>.Data.
                            _smokeSwitcher.SwitchSmoke();

                            _tutorial = new Tutorial();
                            _tutorial.Initialize(PersistenceManager<SyncData>.Data.Tutorial);

                            _controlSwitcher.Go();

                            _completeMenu.OnMenuButtonUp += OnLevelCompleteMenuButton;
                            _completeMenu.OnShowDrawing += OnShowFinalResult;
                            _completeMenu.Go();
                            _failedMenu.OnMenuButtonUp += OnContractFailedMenuButton;
                            _failedMenu.Go();
                            _pauseMenu.OnMenuButtonUp += OnPauseMenuButton;
                            _pauseMenu.Go();

                            // Only TRACE starts the grid and takes its background from the level
                            // settings. Free form uses the background chosen for the session,
                            // falling back to "background_03" when SessionData.Background is null.
                            if (SessionData.GameMode == GAME_MODE.TRACE)
                            {
                                _game.Go();

                                ///setup the background image
                                _backgroundSelector.SetBackground(SessionData.Settings.Background);
                            }
                            else
                            {
                                if (SessionData.Background != null)
                                {
                                    _backgroundSelector.SetBackground(SessionData.Background.BackgroundFile);
                                }
                                else
                                {
                                    _backgroundSelector.SetBackground("background_03");
                                }
                            }

                            _state = STATE.INITIALIZING;
                        }
                        break;
                    }
                case STATE.INITIALIZING:
                    {
                        // Waits on three readiness checks at once; the language, trail and final
                        // result menus are wired only after all three pass.
                        if (_pauseMenu.IsReady() && GraphicsManager.IsReady() && _player.IsReady())
                        {
                            // Both menus are parented under _menuRoot and aligned to the UI
                            // camera. Their back events share OnBack, so the _back flag does not
                            // say which menu raised it; the current state decides what it means.
                            _languageMenu = Instantiate(Resources.Load<LanguageMenu>("Menus/LanguageMenu"));
                            _languageMenu.transform.parent = _menuRoot;
                            _languageMenu.AlignCamera = _uiCamera;
                            _languageMenu.OnBack += OnBack;
                            _languageMenu.OnLanguageSelected += OnLanguageChanged;
                            _languageMenu.Go();

                            _trailMenu = Instantiate(Resources.Load<TrailMenu>("Menus/TrailMenu"));
                            _trailMenu.transform.parent = _menuRoot;
                            _trailMenu.AlignCamera = _uiCamera;

                            // The trail menu gets its store before Go, alongside the bought and
                            // selected handlers.
                            _trailMenu.SetStore(_smokeStore);

                            _trailMenu.OnBack += OnBack;
                            _trailMenu.OnBought += OnTrailBought;
                            _trailMenu.OnSelected += OnTrailSelected;
                            _trailMenu.Go();

                            _finalResultMenu.AlignCamera = _uiCamera;
                            // The final result menu's ids go through OnButton and are read as
                            // BUTTONS, so its back and share buttons raise the same flags as the
                            // HUD.
                            _finalResultMenu.OnMenuButtonUp += OnButton;
                            _finalResultMenu.Go();

                            // do not show bonus items stuff on free form.
                            _game.ShowBonusItems(false);

                            // Bonus items were just hidden for every mode; LOADING_IN turns them
                            // back on only for TRACE once the loading camera reports done.
                            _loading.Go();
                            _state = STATE.LOADING_IN;
                        }
                        break;
                    }
                case STATE.LOADING_IN:
                    {
                        if (_loading.IsDone())
                        {
                            //events
                            InitializeButtons();

                            // The intro stays up until the START button raises _start in
                            // SHOWING_READY_TO_PLAY.
                            _intro.SetActive(true);

                            // Level ids T_001 to T_006 each get their own tutorial text, and only
                            // T_001 and T_002 also show the control hint; any other id shows no
                            // tutorial message. Equals is called on LocalData.SelectedLevel, so it
                            // must not be null.
                            if (SessionData.GameMode == GAME_MODE.TRACE)
                            {
                                //set the game into tutorial level
                                if (LocalData.SelectedLevel.Equals("T_001"))
                                {
                                    _tutorialMessage.SetText(TEXTS.TUTORIAL_LEVEL_1);
                                    _tutorialMessage.transform.parent.gameObject.SetActive(true);

                                    _tutorialControlMessage.SetActive(true);
                                }
                                else if (LocalData.SelectedLevel.Equals("T_002"))
                                {
                                    _tutorialMessage.SetText(TEXTS.TUTORIAL_LEVEL_2);
                                    _tutorialMessage.transform.parent.gameObject.SetActive(true);

                                    _tutorialControlMessage.SetActive(true);
                                }
                                else if (LocalData.SelectedLevel.Equals("T_003"))
                                {
                                    _tutorialMessage.SetText(TEXTS.TUTORIAL_LEVEL_3);
                                    _tutorialMessage.transform.parent.gameObject.SetActive(true);
                                }
                                else if (LocalData.SelectedLevel.Equals("T_004"))
                                {
                                    _tutorialMessage.SetText(TEXTS.TUTORIAL_LEVEL_4);
                                    _tutorialMessage.transform.parent.gameObject.SetActive(true);
                                }
                                else if (LocalData.SelectedLevel.Equals("T_005"))
                                {
                                    _tutorialMessage.SetText(TEXTS.TUTORIAL_LEVEL_5);
                                    _tutorialMessage.transform.parent.gameObject.SetActive(true);
                                }
                                else if (LocalData.SelectedLevel.Equals("T_006"))
                                {
                                    _tutorialMessage.SetText(TEXTS.TUTORIAL_LEVEL_6);
                                    _tutorialMessage.transform.parent.gameObject.SetActive(true);
                                }

                                // Re-enables the bonus items hidden in INITIALIZING, for TRACE
                                // only.
                                _game.ShowBonusItems(true);

                                //show if level is hard mode
                                if (SessionData.Settings.Hard)
                                {
                                    // The badge image is looked up by the level item's Lock.ID, so
                                    // hard levels need a non-null Lock.
                                    _hardLevel.gameObject.SetActive(true);
                                    _hardLevel.SetImage(LevelManager.GetBitmap(SessionData.LevelItem.Lock.ID), _uiCamera);
                                }
                                else
                                {
                                    _hardLevel.gameObject.SetActive(false);
                                }
                            }
                            else
                            {
                                // if it is the first time playing w/ first set of assets
                                // (the ice cream tutorial) set the tutorial as completed
                                // carefull to not check this when we complete the level.
                                
                                //if ice cream tutorial not completed set completet the tutorial step.
                                #region ice cream tutorial check
                                if (!_tutorial.IsCompleted())
                                {
                                    // Free-form play marks tutorial step 7 as done on entry.
                                    // SetDirty only flags the data; the only save call here is
                                    // SaveIfDirty in SCORE_SYNCING.
                                    _tutorial.CompleteStep(7);
                                    PersistenceManager<SyncData>.SetDirty();
                                }
                                #endregion
                            }

                            _state = STATE.SHOWING_READY_TO_PLAY;
                        }
                        break;
                    }
                case STATE.SHOWING_READY_TO_PLAY:
                    {
                        if (_start)
                        {
                            _start = false;

                            _intro.SetActive(false);
                            _hud.SetActive(true);

                            //toggle gui
                            if (SessionData.GameMode == GAME_MODE.FREE_FORM)
                            {
                                _freeFormHud.SetActive(true);
                            }
                            else
                            {
                                // TRACE shows the timer, and hard levels also hide the grid once
                                // play begins.
                                _timeContainer.SetActive(true);
                                if (SessionData.Settings.Hard)
                                {
                                    _game.ShowGrid(false);
                                }
                            }

                            _moneyContainer.SetActive(true);
                            
                            // The player starts and the start time is taken in the same frame, so
                            // the timer counts from the first playable frame.
                            _player.Go();
                            _startTime = Time.timeSinceLevelLoad;

                            _state = STATE.IDLE;
                        }
                        break;
                    }
                case STATE.IDLE:
                    {
                        // Escape pauses as well as the HUD button. Setting timeScale to 0 stops
                        // scaled time, which freezes the timer; resume, restart and main menu all
                        // lead back to timeScale 1.
                        if (_pause || Input.GetKeyDown(KeyCode.Escape))
                        {
                            _pause = false;
                            _hud.SetActive(false);

                            //toggle gui
                            if (SessionData.GameMode == GAME_MODE.FREE_FORM)
                            {
                                _freeFormHud.SetActive(false);
                            }

                            _pauseMenu.Show(true);
                            ResetEvents();
                            Time.timeScale = 0;

                            _state = STATE.SHOWING_PAUSE_MENU;
                        }
                        else if (_share)
                        {
                            // Sharing from play hides the HUD and money display and records IDLE
                            // as the return state, so the share-complete menu follows the share.
                            _share = false;
                            _hud.SetActive(false);

                            //toggle gui
                            if (SessionData.GameMode == GAME_MODE.FREE_FORM)
                            {
                                _freeFormHud.SetActive(false);
                            }

                            ResetEvents();
                            Time.timeScale = 0;
                            _moneyContainer.SetActive(false);

                            _shareReturnState = STATE.IDLE;
                            _state = STATE.SHOWING_SHARE_MENU;
                        }
                        else if (_showSmokeMenu)
                        {
                            _showSmokeMenu = false;
                            _hud.SetActive(false);

                            //toggle gui
                            if (SessionData.GameMode == GAME_MODE.FREE_FORM)
                            {
                                _freeFormHud.SetActive(false);
                            }

                            _trailMenu.Show(true);
                            ResetEvents();
                            Time.timeScale = 0;

                            _state = STATE.SHOWING_TRAIL_MENU;
                        }
                        else if (_smokeToggle)
                        {
                            // Chooses the branch from the player's current smoke state and swaps
                            // the on and off icons to match.
                            _smokeToggle = false;
                            if (_player.SmokeOn())
                            {
                                _smokeOffGraphics.SetActive(true);
                                _smokeOnGraphics.SetActive(false);

                                //turn off particle
                                _player.DiscardSmoke();
                            }
                            else
                            {
                                _smokeOffGraphics.SetActive(false);
                                _smokeOnGraphics.SetActive(true);
                                _player.PopSmoke();
                            }
                        }
                        else if (_complete)
                        {
                            // Completion fixes _endTime once and leaves IDLE, so the timer stops
                            // updating. Example: completion at 42.3 s sets the screenshot deadline
                            // to 43.3 s.
                            _complete = false;

                            //trigger success sound
                            SoundManager.PlaySound(SOUND.SUCCESS, false);

                            //in with the confetti and text
                            _finishMarker.Animate();
                            _endTime = Time.timeSinceLevelLoad;
                            SetPlayTime();

                            //wait a few secs so we can see the drawing better then hide the hud
                            _timeToTakeScreenShot = Time.timeSinceLevelLoad + 1;
                            _state = STATE.HOLDING_LEVEL_COMPLETE;
                        }
                        else
                        {
                            // With no event this frame, the timer text is refreshed from the live
                            // end time; for example a start of 10.0 and a current time of 75.5
                            // give "01:05".
                            _endTime = Time.timeSinceLevelLoad;
                            SetPlayTime();
                        }
                        break;
                    }
                case STATE.HOLDING_LEVEL_COMPLETE:
                    {
                        if (Time.timeSinceLevelLoad >= _timeToTakeScreenShot)
                        {
                            // The tutorial message, HUD and money display are hidden before Take
                            // is called; the money display returns only after the screenshot
                            // callback.
                            _tutorialMessage.transform.parent.gameObject.SetActive(false);

                            _hud.SetActive(false);

                            //toggle gui
                            if (SessionData.GameMode == GAME_MODE.FREE_FORM)
                            {
                                _freeFormHud.SetActive(false);
                            }

                            _moneyContainer.SetActive(false);

                            _screenShotTaken = false;
                            _screenshot.Take();
                            _state = STATE.TAKING_SCREENSHOT;
                        }
                        break;
                    }
                case STATE.TAKING_SCREENSHOT:
                    {
                        if (_screenShotTaken)
                        {
                            // The accuracy bar animates toward the level's measured accuracy;
                            // CHECKING_ACCURACY waits for the animation to report done.
                            _screenShotTaken = false;
                            _moneyContainer.SetActive(true);

                            _accuracyProgress.TargetAccuracy = _level.Accuracy();
                            _accuracyProgress.Go();
                            _state = STATE.CHECKING_ACCURACY;
                        }
                        break;
                    }
                case STATE.CHECKING_ACCURACY:
                    {
                        if (_accuracyProgress.IsDone())
                        {
                            // A run passes when accuracy is at or above the threshold. DoComplete
                            // applies rewards and unlocks before any save, and OnSynced is
                            // subscribed on every pass and removed in SCORE_SYNCING, so at most
                            // one handler is attached.
                            if (_level.Accuracy() >= LevelStats.CompletionAccuracyThreshold)
                            {
                                //get the achievements
                                DoComplete();

                                //do report score
                                _scoreReporter.OnSynced += OnScoreSyncDone;

                                if (GPGInterface.IsAuthenticated())
                                {
                                    _scoreSyncDone = false;
                                    _scoreReporter.Sync();
                                }
                                else
                                {
                                    //just do the completed level
                                    _scoreSyncDone = true;
                                }

                                _state = STATE.SCORE_SYNCING;
                            }
                            else
                            {
                                // The analytics event name is "failed." followed by the level id.
                                Analytics.CustomEvent("failed." + LocalData.SelectedLevel);
                                _failedMenu.Show(true);
                                SoundManager.PlaySound(SOUND.FAILED, false);
                                _state = STATE.SHOWING_CONTRACT_FAILED;
                            }
                        }
                        break;
                    }
                case STATE.RELOADING:
                    {
                        // Runs for a single frame: restores timeScale, which is 0 when coming from
                        // the pause menu, and names the gameplay scene so the next frame reloads
                        // it.
                        _loadingOutCamera.enabled = true;
                        _state = STATE.LOADING_OUT;
                        Time.timeScale = 1;
                        _sceneToLoad = "smokegrid";
                        break;
                    }
                case STATE.LOADING_MAIN_MENU:
                    {
                        _loadingOutCamera.enabled = true;
                        _state = STATE.LOADING_OUT;
                        Time.timeScale = 1;
                        _sceneToLoad = "level_selection";
                        break;
                    }
                case STATE.LOADING_OUT:
                    {
                        // Called on every frame this state is current.
                        SceneManager.LoadScene(_sceneToLoad);
                        break;
                    }
                case STATE.SHOWING_CONTRACT_FAILED:
                    {
                        // Restart reloads the gameplay scene and continue returns to level
                        // selection; both hide the failed menu and the accuracy bar first.
                        if (_restart)
                        {
                            _restart = false;
                            Analytics.CustomEvent("retry.failed." + LocalData.SelectedLevel);
                            _failedMenu.Show(false);
                            _accuracyProgress.Show(false);
                            _state = STATE.RELOADING;
                        }
                        else if (_continue)
                        {
                            _continue = false;
                            _failedMenu.Show(false);
                            _accuracyProgress.Show(false);
                            _state = STATE.LOADING_MAIN_MENU;
                        }
                        break;
                    }
                case STATE.SCORE_SYNCING:
                    {
                        if (_scoreSyncDone)
                        {
                            _scoreSyncDone = false;
                            _scoreReporter.OnSynced -= OnScoreSyncDone;
                            // Writes everything DoComplete changed, such as stars, score, award
                            // flags and tutorial steps, plus any tutorial step flagged dirty
                            // earlier in the session.
                            PersistenceManager<SyncData>.SaveIfDirty(true);
                            _state = STATE.RETURNING_FROM_SYNC;
                        }
                        break;
                    }
                case STATE.SHOWING_SHARE_MENU:
                    {
                        // Runs for a single frame: starts the share once, then WAITING_FOR_SHARE
                        // waits for the share menu's completion callback.
                        _shareMenu.Share();
                        _state = STATE.WAITING_FOR_SHARE;
                        break;
                    }
                case STATE.WAITING_FOR_SHARE:
                    {
                        if (_shareComplete)
                        {
                            _shareComplete = false;
                            // A finished share in free form unlocks an achievement and reports an
                            // event with a count of 1; TRACE shares report nothing here.
                            if (SessionData.GameMode == GAME_MODE.FREE_FORM)
                            {
                                PersistenceManager<SyncData>.Data.UnlockedAchievements.UnLock("ACHIEVEMENT_ID_PLACEHOLDER_1");
                                GPGInterface.ReportEvent("EVENT_ID_PLACEHOLDER_1", (uint)1);
                            }

                            ResetEvents();

                            if (_shareReturnState == STATE.IDLE)
                            {
                                //show share complete menu
                                _shareMenu.Show(true);
                                _state = STATE.SHARING_COMPLETE;
                            }
                            else if (_shareReturnState == STATE.SHOWING_LEVEL_COMPLETE)
                            {
                                // Returning to the complete menu brings back the money display and
                                // the buttons hidden while the share view was set.
                                _moneyContainer.SetActive(true);
                                _completeMenu.ShowButtons(true);
                                _state = STATE.SHOWING_LEVEL_COMPLETE;
                            }
                            else if (_shareReturnState == STATE.SHOWING_COMPLETED_LEVEL)
                            {
                                _moneyContainer.SetActive(true);
                                _finalResultMenu.Show(true);
                                _state = _shareReturnState;
                            }
                        }
                        break;
                    }
                case STATE.SHARING_COMPLETE:
                    {
                        // Back returns to play with the HUD and timeScale 1 restored; share hides
                        // the share-complete menu and starts another share from
                        // SHOWING_SHARE_MENU.
                        if (_back)
                        {
                            _back = false;
                            _hud.SetActive(true);

                            //toggle gui
                            if (SessionData.GameMode == GAME_MODE.FREE_FORM)
                            {
                                _freeFormHud.SetActive(true);
                            }

                            _shareMenu.Show(false);
                            ResetEvents();
                            Time.timeScale = 1;
                            _moneyContainer.SetActive(true);
                            _state = STATE.IDLE;
                        }
                        else if (_share)
                        {
                            _share = false;
                            _shareMenu.Show(false);
                            _state = STATE.SHOWING_SHARE_MENU;
                        }
                        break;
                    }
                case STATE.SHOWING_TRAIL_MENU:
                    {
                        if (_back)
                        {
                            // Closing the trail menu restores the HUD and timeScale before
                            // returning to play.
                            _back = false;
                            _trailMenu.Show(false);

                            // Looks up the persisted trail; the result is unused, as SwitchSmoke
                            // has already applied any trail selected or bought in the menu.
                            _smokeStore.GetSmoke(PersistentData.Trail);

                            _hud.SetActive(true);

                            //toggle gui
                            if (SessionData.GameMode == GAME_MODE.FREE_FORM)
                            {
                                _freeFormHud.SetActive(true);
                            }

                            Time.timeScale = 1;
                            _state = STATE.IDLE;
                        }
                        else if (_trailSelected)
                        {
                            // Selecting or buying a trail applies the new smoke at once while the
                            // menu stays open.
                            _trailSelected = false;
                            _smokeSwitcher.SwitchSmoke();
                        }
                        else if (_trailBought)
                        {
                            _trailBought = false;
                            _smokeSwitcher.SwitchSmoke();
                        }
                        break;
                    }
                case STATE.ANIMATING_LEVEL_COMPLETE:
                    {
                        // A pass-through state that hands over to the complete menu on the next
                        // frame.
                        _state = STATE.SHOWING_LEVEL_COMPLETE;
                        break;
                    }
                case STATE.SHOWING_LEVEL_COMPLETE:
                    {
                        //do up the menu
                        if (_restart)
                        {
                            // The retry analytics name here starts "retry.success.", unlike the
                            // failed and pause retries.
                            _restart = false;
                            Analytics.CustomEvent("retry.success." + LocalData.SelectedLevel);
                            _state = STATE.RELOADING;
                        }
                        else if (_continue)
                        {
                            _continue = false;
                            _state = STATE.LOADING_MAIN_MENU;
                        }
                        else if (_share)
                        {
                            _share = false;
                            _moneyContainer.SetActive(false);

                            ResetEvents();
                            // The menu switches to its share view before sharing;
                            // WAITING_FOR_SHARE shows the buttons again on return.
                            _completeMenu.SetView(LevelCompleteMenu.VIEW.SHARE);

                            _shareReturnState = STATE.SHOWING_LEVEL_COMPLETE;
                            _state = STATE.SHOWING_SHARE_MENU;
                        }
                        else if (_showFinalDrawing)
                        {
                            _showFinalDrawing = false;

                            // Swaps the score view for the final drawing; SHOWING_COMPLETED_LEVEL
                            // reverses this on back or Escape.
                            _accuracyProgress.Show(false);
                            _completeMenu.Show(false);
                            _finalResultMenu.Show(true);
                            _state = STATE.SHOWING_COMPLETED_LEVEL;
                        }
                        break;
                    }
                case STATE.SHOWING_COMPLETED_LEVEL:
                    {
                        if (_back || Input.GetKeyDown(KeyCode.Escape))
                        {
                            _back = false;
                            _accuracyProgress.Show(true);
                            _finalResultMenu.Show(false);
                            _completeMenu.Show(true);

                            _state = STATE.SHOWING_LEVEL_COMPLETE;
                        }
                        else if (_share)
                        {
                            // Sharing from the drawing view hides it and sets the return state, so
                            // the drawing view reappears after the share.
                            _share = false;

                            ResetEvents();

                            _moneyContainer.SetActive(false);
                            _finalResultMenu.Show(false);
                            _shareReturnState = STATE.SHOWING_COMPLETED_LEVEL;
                            _state = STATE.SHOWING_SHARE_MENU;
                        }
                        break;
                    }
                case STATE.SHOWING_PAUSE_MENU:
                    {
                        if (_resume)
                        {
                            // Resume is the only pause branch that restores the HUD and timeScale
                            // itself; restart and main menu leave that to RELOADING and
                            // LOADING_MAIN_MENU.
                            _resume = false;
                            _hud.SetActive(true);

                            //toggle gui
                            if (SessionData.GameMode == GAME_MODE.FREE_FORM)
                            {
                                _freeFormHud.SetActive(true);
                            }

                            _pauseMenu.Show(false);

                            ResetEvents();
                            Time.timeScale = 1;

                            _state = STATE.IDLE;
                        }
                        else if (_restart)
                        {
                            _restart = false;
                            Analytics.CustomEvent("retry.pause." + LocalData.SelectedLevel);
                            _state = STATE.RELOADING;
                        }
                        else if (_mainMenu)
                        {
                            _mainMenu = false;
                            _state = STATE.LOADING_MAIN_MENU;
                        }
                        else if (_language)
                        {
                            // ResetEvents clears _language along with the other flags, so this
                            // branch needs no separate reset.
                            ResetEvents();
                            _pauseMenu.Show(false);
                            _languageMenu.Show(true, LanguageMenu.VIEW.DEFAULT);
                            _state = STATE.SHOWING_LANGUAGE_MENU;
                        }
                        break;
                    }
                case STATE.SHOWING_LANGUAGE_MENU:
                    {
                        // Either a language pick or back closes the language menu and returns to
                        // the pause menu.
                        if (_back || _languageChanged)
                        {
                            ResetEvents();
                            _languageMenu.Show(false);
                            _pauseMenu.Show(true);

                            _state = STATE.SHOWING_PAUSE_MENU;
                        }

                        break;
                    }
                case STATE.RETURNING_FROM_SYNC:
                    {
                        // Runs for a single frame after the save: hides the accuracy figure, shows
                        // the complete menu and plays the trombone sound.
                        _accuracyProgress.ShowAccuracy(false);

                        _completeMenu.Show(true);

                        ///trigger music
                        SoundManager.PlaySound(SOUND.TROMBONE, false);
                        _state = STATE.ANIMATING_LEVEL_COMPLETE;
                        break;
                    }
            }
        }

        //events
        void InitializeButtons()
        {
            // Called once, when LOADING_IN finishes; the share menu's completion callback is wired
            // at the same time.
            for (int i = 0; i < _buttons.Length; i++)
            {
                _buttons[i].OnUp += OnButton;
            }

            _shareMenu.OnShareComplete += ShareComplete;
        }

        /// <summary>
        /// Splits seconds into whole minutes, whole seconds and truncated hundredths. Example:
        /// 125.5 gives minutes 2, seconds 5 and hundredths 50, so "02:05:50" with hundredths or
        /// "02:05" without. D2 pads to two digits but does not cut, so 100 minutes or more shows
        /// three digits.
        /// </summary>
        string TimeToString(float time, bool showHundredths)
        {
            int seconds, minutes, hundredths;

            minutes = (int)(time / 60);
            seconds = (int)(time - (minutes * 60));
            hundredths = (int)((time - ((int)(time))) * 100);

            return minutes.ToString("D2") + ":" + seconds.ToString("D2") + (showHundredths ? ":" + hundredths.ToString("D2") : string.Empty);
        }

        void SetPlayTime()
        {
            // The timer omits hundredths, and the same text goes to the label and its shadow so
            // both stay in step.
            string str = TimeToString(_endTime - _startTime, false);
            _time.text = str;
            _timeShadow.text = str;
        }

        void OnButton(int id)
        {
            // Ids outside the BUTTONS range match no case and are ignored.
            switch ((BUTTONS)id)
            {
                case BUTTONS.PAUSE:
                    {
                        _pause = true;
                        break;
                    }
                case BUTTONS.SMOKE_TOGGLE:
                    {
                        _smokeToggle = true;
                        break;
                    }
                case BUTTONS.START:
                    {
                        _start = true;
                        break;
                    }
                case BUTTONS.TRAILS_MENU:
                    {
                        _showSmokeMenu = true;
                        break;
                    }
                case BUTTONS.SHARE:
                    {
                        _share = true;
                        break;
                    }
                case BUTTONS.BACK:
                    {
                        _back = true;
                        break;
                    }
            }
        }

        //pause events
        void OnPauseMenuButton(int button)
        {
            // Pause menu ids are read as Menu.BUTTONS, a separate enum from the HUD's BUTTONS.
            switch ((Menu.BUTTONS)button)
            {
                case Menu.BUTTONS.RESUME:
                    {
                        _resume = true;
                        break;
                    }
                case Menu.BUTTONS.RESTART:
                    {
                        _restart = true;
                        break;
                    }
                case Menu.BUTTONS.MAIN_MENU:
                    {
                        _mainMenu = true;
                        break;
                    }
                case Menu.BUTTONS.LANGUAGE:
                    {
                        _language = true;
                        break;
                    }
            }
        }

        void OnContractFailedMenuButton(int button)
        {
            // Only RESTART and CONTINUE are mapped; SHOWING_CONTRACT_FAILED reads both.
            switch ((Menu.BUTTONS)button)
            {
                case Menu.BUTTONS.RESTART:
                    {
                        _restart = true;
                        break;
                    }
                case Menu.BUTTONS.CONTINUE:
                    {
                        _continue = true;
                        break;
                    }
            }
        }

        void OnLevelCompleteMenuButton(int button)
        {
            // RESTART, CONTINUE and SHARE raise the flags that SHOWING_LEVEL_COMPLETE reads.
            switch ((Menu.BUTTONS)button)
            {
                case Menu.BUTTONS.RESTART:
                    {
                        _restart = true;
                        break;
                    }
                case Menu.BUTTONS.CONTINUE:
                    {
                        _continue = true;
                        break;
                    }
                case Menu.BUTTONS.FACEBOOK:
                    {
                        _facebook = true;
                        break;
                    }
                case Menu.BUTTONS.SHARE:
                    {
                        _share = true;
                        break;
                    }
            }
        }

        void OnLanguageChanged()
        {
            _languageChanged = true;
        }

        void OnBack()
        {
            _back = true;
        }

        void OnComplete()
        {
            _complete = true;
        }

        void UnlockNextLevel()
        {
            // Unlocks SessionData.NextLevel through the persistence manager; it is called from
            // DoComplete on every passing run.
            PersistenceManager<SyncData>.UnlockItem(SessionData.NextLevel, true);
        }

        void ShareComplete()
        {
            _shareComplete = true;
        }

        /// <summary>
        /// Fills a new LevelStats from the level settings, the grid and the player, then reads the
        /// star flags, Stars and Score back from it. SetScore receives the new-award flags before
        /// the award flags are flipped below, so moving the block awards above it would make those
        /// flags false. Each star pays 25 blocks only the first time: a first clear with accuracy
        /// and time stars adds 50, and a repeat of the same result adds none.
        /// </summary>
        void DoComplete()
        {
            LevelStats stats = null;

            Analytics.CustomEvent("completed." + LocalData.SelectedLevel);
            // The persisted per-level record that keeps the award flags and best results;
            // DoComplete assumes it is not null.
            LevelSyncData syncData = PersistenceManager<SyncData>.Data.GetLevelStats(LocalData.SelectedLevel);

            stats = new LevelStats();

            // The star threshold for time comes from SessionData.Settings, while the threshold
            // text shown in the menu is read from SessionData.LevelItem.Settings.
            stats.MaxTime = SessionData.Settings.MaxTime;
            stats.CompletionTimeStarThreshold = SessionData.Settings.CompletionTimeStarThreshold;

            stats.TotalBonusItems = _level.BonusItemX.Count;

            stats.Accuracy = _level.Accuracy();
            stats.CompletionPercentage = _level.Completion();
            stats.CompletionTime = _endTime - _startTime;
            stats.BonusItemsPickedUp = _player.BalloonsPickedUp;

            GPGInterface.ReportEvent("EVENT_ID_PLACEHOLDER_2", (uint)_player.BalloonsPickedUp);

            UnlockNextLevel();

            _completeMenu.SetScore(stats.BonusItemsPickedUp, _level.BonusItemX.Count, stats.Accuracy, TimeToString(stats.CompletionTime, true) + "/", TimeToString(SessionData.LevelItem.Settings.CompletionTimeStarThreshold, true), stats.BonusItemsStar, stats.AccuracyStar, stats.CompletionTimeStar, (stats.CompletionTimeStar && !syncData.CompletionTimeAwardGiven), (stats.BonusItemsStar && !syncData.BonusItemsAwardGiven), (stats.AccuracyStar && !syncData.AccuracyAwardGiven));
            _completeMenu.SetScore(stats.Score);

            if (stats.AccuracyStar && !syncData.AccuracyAwardGiven)
            {
                syncData.AccuracyAwardGiven = true;
                PersistenceManager<SyncData>.AddBlocks(25);
            }

            if (stats.CompletionTimeStar && !syncData.CompletionTimeAwardGiven)
            {
                syncData.CompletionTimeAwardGiven = true;
                PersistenceManager<SyncData>.AddBlocks(25);
            }

            if (stats.BonusItemsStar && !syncData.BonusItemsAwardGiven)
            {
                syncData.BonusItemsAwardGiven = true;
                PersistenceManager<SyncData>.AddBlocks(25);
            }

            //update syncdata, keeping the best stars and score of any run
            syncData.LeaderboardIndex = SessionData.LevelItem.LeaderboardIndex;
            // Keeps the best result of any run: stored 2 stars and a new run of 1 leaves 2.
            syncData.Stars = System.Math.Max(syncData.Stars, stats.Stars);
            syncData.Score = System.Math.Max(syncData.Score, stats.Score);

            //GPG: evaluate team work achievement
            if (!LocalData.SelectedLevel.Contains("T_"))
            {
                //check for megawork achievement
                if (stats.Stars >= 3)
                {
                    // Levels whose id contains "T_" anywhere skip both reports; others report one
                    // completion event each time, plus the achievement and its event at 3 stars or
                    // more.
                    PersistenceManager<SyncData>.Data.UnlockedAchievements.UnLock("ACHIEVEMENT_ID_PLACEHOLDER_2");
                    GPGInterface.ReportEvent("EVENT_ID_PLACEHOLDER_3", (uint)1);
                }
                GPGInterface.ReportEvent("EVENT_ID_PLACEHOLDER_4", (uint)1);
            }

            //complete tutorial steps
            if (!_tutorial.IsCompleted())
            {
                //if level is T_001 complete TUTORIAL_0_001 which is the index = 0
                if (LocalData.SelectedLevel.Equals("T_001"))
                {
                    // Tutorial levels T_001 to T_006 map to steps 0 to 5, D0_001 to D0_004 all map
                    // to step 6 and D0_005 to step 7; the same step 7 is marked on entering
                    // free-form play.
                    _tutorial.CompleteStep(0);
                    PersistenceManager<SyncData>.SetDirty();
                }
                //if level is T_002 complete TUTORIAL_0_002 which is the index = 1
                else if (LocalData.SelectedLevel.Equals("T_002"))
                {
                    _tutorial.CompleteStep(1);
                    PersistenceManager<SyncData>.SetDirty();
                }
                //if level is T_003 complete TUTORIAL_0_003 which is the index = 2
                else if (LocalData.SelectedLevel.Equals("T_003"))
                {
                    _tutorial.CompleteStep(2);
                    PersistenceManager<SyncData>.SetDirty();
                }
                //if level is T_004 complete TUTORIAL_0_004 which is the index = 3
                else if (LocalData.SelectedLevel.Equals("T_004"))
                {
                    _tutorial.CompleteStep(3);
                    PersistenceManager<SyncData>.SetDirty();
                }
                //if level is T_005 complete TUTORIAL_0_005 which is the index = 4
                else if (LocalData.SelectedLevel.Equals("T_005"))
                {
                    _tutorial.CompleteStep(4);
                    PersistenceManager<SyncData>.SetDirty();
                }
                //if level is T_006 complete TUTORIAL_0_006, local tutorial and tutorial complete trophy which is the index = 5
                else if (LocalData.SelectedLevel.Equals("T_006"))
                {
                    _tutorial.CompleteStep(5);

                    //complete tutorial trophy
                    PersistenceManager<SyncData>.Data.UnlockedAchievements.UnLock("ACHIEVEMENT_ID_PLACEHOLDER_3");
                    PersistenceManager<SyncData>.SetDirty();
                }
                else if(LocalData.SelectedLevel.Equals("D0_001") ||
                        LocalData.SelectedLevel.Equals("D0_002") ||
                        LocalData.SelectedLevel.Equals("D0_003") ||
                        LocalData.SelectedLevel.Equals("D0_004"))
                {
                    // Any of the four ids completes the same step, so the first of them cleared
                    // marks it.
                    _tutorial.CompleteStep(6);
                    PersistenceManager<SyncData>.SetDirty();
                }
                else if(LocalData.SelectedLevel.Equals("D0_005"))
                {
                    _tutorial.CompleteStep(7);
                    PersistenceManager<SyncData>.SetDirty();
                }                
            }
        }

        void OnScoreSyncDone()
        {
            // Raised by the score reporter's OnSynced; read only in SCORE_SYNCING.
            _scoreSyncDone = true;
        }

        void OnTrailSelected()
        {
            _trailSelected = true;
        }

        public void OnTrailBought()
        {
            _trailBought = true;
        }

        void OnScreenShotTaken()
        {
            // Raised by the ScreenShot callback; read only in TAKING_SCREENSHOT.
            _screenShotTaken = true;
        }

        void OnShowFinalResult()
        {
            // Raised by the complete menu's show-drawing event; read only in
            // SHOWING_LEVEL_COMPLETE.
            _showFinalDrawing = true;
        }
    }
}
