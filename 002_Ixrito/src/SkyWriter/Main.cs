/*
 * Runs the game's front end as a frame-by-frame state machine. Update switches on _state, and each
 * case either polls a subsystem until it reports ready or reacts to a boolean flag that an event
 * handler raised. The subsystems are graphics, stores, the level manager, the menu manager, the
 * camera mover, GPG sync, and the ad providers. Handlers never change state themselves: they only
 * set flags, so every transition happens inside Update on a later frame. Start-up runs in a fixed
 * order: Go, graphics, stores, the level manager, an optional cloud sync, then the menu manager,
 * after which the static ReturnState picks the first screen. Camera moves go through ChangeState,
 * and saving, GPG sync and score reporting share one path through SYNCING, SYNCING_SCORE and
 * RETURNING_FROM_SYNC, with _syncReturnState naming where to resume.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

using Ixrito.ResourceManagement;
using Ixrito.Persistence;
using Ixrito.Language;

namespace SkyWriter
{
    /// <summary>
    /// Being a MonoBehaviour, its instance fields start fresh each time the scene is loaded, while
    /// the static ReturnState, AdCounter and NoAds keep their values across scene loads within one
    /// process.
    /// </summary>
    public class Main : MonoBehaviour
    {
        /// <summary>
        /// States of the Update switch; the GOING_TO states wait for a camera move started by
        /// ChangeState, and the SHOWING states wait for flags raised by menu handlers.
        /// </summary>
        private enum STATE
        {
            /// <summary>
            /// Default value of _state, so a fresh instance idles here until Go is called.
            /// </summary>
            LIMBO,
            LOADING,
            LOADING_STORES,
            INITIALIZING_LEVELMANAGER,
            INITIALIZING_MENU_MANAGER,
            INITIALIZING_GRAPHICS,
            SHOWING_INITIAL_LANGUAGE_MENU,
            SHOWING_LANGUAGE_MENU,
            SHOWING_START_MENU,
            SHOWING_FREE_FORM_MENU,
            SHOWING_OPTIONS_MENU,
            GOING_TO_LEVEL_SELECT,
            SHOWING_LEVEL_SELECT,
            GOING_TO_HUB_MENU,
            SHOWING_HUB_MENU,
            GOING_TO_CHARACTER_SHOP,
            SHOWING_CHARACTER_SHOP,
            GOING_TO_SMOKE_SHOP,
            SHOWING_SMOKE_SHOP,
            GOING_TO_PAINTJOB_SHOP,
            SHOWING_PAINTJOB_SHOP,
            /// <summary>
            /// Prepares saving, an optional sync and the loading screen in a single frame;
            /// LOADING_GAME is the state that actually requests the game scene.
            /// </summary>
            START_LOADING_GAME,
            LOADING_GAME,
            SHOWING_EXIT_CONFIRM,
            EXITING,
            /// <summary>
            /// Waits for _gpgSync to report completion, then branches on the values OnSyncDone
            /// recorded.
            /// </summary>
            SYNCING,
            RETURNING_FROM_SYNC,
            SYNCING_SCORE,
            RESETTING,
            STARTING_AUTHENTICATION,
            AUTHENTICATING,
            SHOWING_AD,
            SHOWING_REWARDED_AD,
            CHECKING_FOR_REWARDED_AD
        };

        /// <summary>
        /// Static so it outlives the scene change: START_LOADING_GAME writes FROM_GAME or
        /// FROM_FREE_FORM before the game scene loads, and a later instance reads it once the menu
        /// manager is ready, to choose which menu to open.
        /// </summary>
        public static GAME_RETURN_STATE ReturnState = GAME_RETURN_STATE.FROM_NOWHERE;

        /// <summary>
        /// Current state; starts at LIMBO because that is the enum's first value.
        /// </summary>
        STATE _state;
        /// <summary>
        /// Where SHOWING_EXIT_CONFIRM returns on No: SHOWING_START_MENU or GOING_TO_HUB_MENU, and
        /// the No branch restores that menu's panels before switching.
        /// </summary>
        STATE _exitConfirmReturnState;
        /// <summary>
        /// The menu level select's Back returns to: the start menu, or the hub when it was opened
        /// from there or from a game started there.
        /// </summary>
        STATE _levelSelectReturnState = STATE.SHOWING_START_MENU;
        /// <summary>
        /// Where RETURNING_FROM_SYNC resumes after a sync: LOADING, LOADING_GAME,
        /// SHOWING_OPTIONS_MENU, GOING_TO_HUB_MENU or EXITING. The SYNCING case tests for EXITING
        /// before any other outcome.
        /// </summary>
        STATE _syncReturnState;

        // États des menus
        bool _go;
        /// <summary>
        /// Each flag is set true by an event handler and set back to false by the Update case that
        /// acts on it. A flag raised while the current state ignores it stays set and is acted on
        /// the next time a state that reads it is reached.
        /// </summary>
        bool _startGame;
        bool _levelSelected;
        bool _showLevelSelect;
        bool _yes;
        bool _no;
        bool _showExitConfirm;
        bool _languageSelected;
        bool _back;
        bool _showOptions;
        bool _showLanguageMenu;
        bool _login;
        bool _logout;
        bool _authenticationDone;
        bool _syncDone;
        bool _syncScoreDone;
        bool _resetGame;
        bool _save;
        /// <summary>
        /// Recorded by OnSyncDone; when true, the SYNCING case logs out and restarts with a reset
        /// instead of keeping the current data.
        /// </summary>
        bool _cloudSaveIsFromNewerBuild;
        bool _adDone;
        /// <summary>
        /// Tells AUTHENTICATING whether login came from the hub's GPG button, so it returns to the
        /// hub rather than to the options menu.
        /// </summary>
        bool _loginFromMenuBar;
        bool _planeBought;
        bool _showCharacterShop;
        bool _showSmokeShop;
        bool _showPaintjobShop;
        bool _showFreeFormMenu;
        bool _buyBackground;
        bool _backgroundChanged;
        bool _backgroundSelected;
        bool _showGoogleButtons;
        bool _showAchievements;
        bool _showLeaderboards;
        bool _showQuests;
        /// <summary>
        /// Background id from the last BackgroundChanged event; BuyBackgroundHandler carries no id,
        /// so a purchase uses whatever id this holds.
        /// </summary>
        int _backgroundID;

        /// <summary>
        /// Fallback interstitial provider, used when the Unity Ads video placement is not ready;
        /// its AdDone event is hooked up in AttachMenuCallback.
        /// </summary>
        [SerializeField] private Admob _admob;

        /// <summary>
        /// Moves the camera between menu positions; ChangeState aims it, and its OnArrived event,
        /// subscribed in LOADING, sets _cameraDone.
        /// </summary>
        [SerializeField]
        private Ixrito.Tools.Motion.Mover _cameraMover;

        /// <summary>
        /// Covers the scene during loading and syncing: enabled before the game scene loads and
        /// around the exit sync, disabled once a menu is shown.
        /// </summary>
        [SerializeField]
        private Camera _loadingCamera;

        [SerializeField]
        MenuManager _menuManager;

        [SerializeField]
        LevelManager _levelManager;

        [SerializeField]
        TextMesh _tutorialDebug;

        [SerializeField] StoreManager _storeManager;
        [SerializeField] BackgroundStore _backgroundStore;
        [SerializeField] PlaneStore _planeStore;
        [SerializeField] GPGSyncData _gpgSync;
        [SerializeField] GPGScoreReporter _gpgScoreReporter;
        [SerializeField] MultiLanguageText _loadingMessage;
        [SerializeField] SlideBar _slideBar;

        /// <summary>
        /// Created in INITIALIZING_LEVELMANAGER from the persisted tutorial data, so it is null
        /// until then; its Step and IsCompleted decide which menus the player can reach.
        /// </summary>
        Tutorial _tutorial;

        [SerializeField]
        TextMesh _debugLog;

        /// <summary>
        /// Set by OnCameraDone when the mover arrives; cleared by ChangeState before a move starts
        /// and by each GOING_TO state when it consumes the arrival.
        /// </summary>
        bool _cameraDone;

        /// <summary>
        /// Lets OnDestroy skip unsubscribing when the object is destroyed before Go ever attached
        /// the handlers.
        /// </summary>
        bool _menuCallbacksAttached;

        /// <summary>
        /// Counts returns from a game that showed no interstitial; static, so it keeps counting
        /// across scene loads.
        /// </summary>
        public static int AdCounter = 0;
        /// <summary>
        /// Once true, INITIALIZING_MENU_MANAGER no longer shows interstitials; SHOWING_REWARDED_AD
        /// sets it after a fully watched rewarded video.
        /// </summary>
        public static bool NoAds = false;
        /// <summary>
        /// Raised by ShowRewardedAdHandler and consumed by the hub state.
        /// </summary>
        bool _showRewardedAd = false;
        /// <summary>
        /// Set by the rewarded-video callback to tell SHOWING_REWARDED_AD the video has ended;
        /// _rewardEarned holds whether it finished.
        /// </summary>
        bool _addRewardCredits = false;
        bool _rewardEarned = false;

        #region Event Handlers
        /// <summary>
        /// Start-up entry point: the state machine stays in LIMBO until this is called.
        /// </summary>
        public void Go()
        {
            _go = true;
        }

        /// <summary>
        /// Removes the menu handlers added in AttachMenuCallback, so the menu manager keeps no
        /// references to this destroyed instance.
        /// </summary>
        void OnDestroy()
        {
            if (_menuCallbacksAttached)
            {
                _menuManager.OnYes -= YesHandler;
                _menuManager.OnNo -= NoHandler;
                _menuManager.OnStart -= StartButtonHandler;
                _menuManager.OnLanguageChanged -= LanguageChangedHandler;
                _menuManager.OnBack -= BackHandler;
                _menuManager.OnShowOptions -= ShowOptionsHandler;
                _menuManager.OnLanguage -= ShowLanguageHandler;
                _menuManager.OnLogin -= LoginHandler;
                _menuManager.OnPlaneBought -= OnPlaneBought;
                _menuManager.OnCharacterShop -= OnShowCharacterShop;
                _menuManager.OnSelectTrail -= OnShowSmokeShop;
                _menuManager.OnSelectSkin -= OnShowPaintJobShop;
                _menuManager.OnGoogleButtons -= ShowGoogleButtonsHandler;
                _menuManager.OnShowAchievements -= ShowAchievementsHandler;
                _menuManager.OnShowLeaderboards -= ShowLeaderboardsHandler;
                _menuManager.OnShowQuests -= ShowQuestsHandler;
                _menuManager.OnBuyBackground -= BuyBackgroundHandler;
                _menuManager.OnBackgroundChanged -= BackgroundChangedHandler;
                _menuManager.OnSelectBackground -= BackgroundSelectedHandler;
                _menuManager.OnFreeFormSelected -= FreeFormSelectedHandler;

                _menuManager.OnShowRewardedAd -= ShowRewardedAdHandler;
            }
        }

        /// <summary>
        /// Subscribes each menu event to a handler that only raises a flag; called once from LIMBO,
        /// before any state that reads those flags.
        /// </summary>
        void AttachMenuCallback()
        {
            _menuManager.OnYes += YesHandler;
            _menuManager.OnNo += NoHandler;
            _menuManager.OnStart += StartButtonHandler;
            _menuManager.OnLanguageChanged += LanguageChangedHandler;
            _menuManager.OnBack += BackHandler;
            _menuManager.OnShowOptions += ShowOptionsHandler;
            _menuManager.OnLanguage += ShowLanguageHandler;
            _menuManager.OnLogin += LoginHandler;
            _menuManager.OnPlaneBought += OnPlaneBought;
            _menuManager.OnCharacterShop += OnShowCharacterShop;
            _menuManager.OnSelectTrail += OnShowSmokeShop;
            _menuManager.OnSelectSkin += OnShowPaintJobShop;
            _menuManager.OnGoogleButtons += ShowGoogleButtonsHandler;
            _menuManager.OnShowAchievements += ShowAchievementsHandler;
            _menuManager.OnShowLeaderboards += ShowLeaderboardsHandler;
            _menuManager.OnShowQuests += ShowQuestsHandler;
            _menuManager.OnBuyBackground += BuyBackgroundHandler;
            _menuManager.OnBackgroundChanged += BackgroundChangedHandler;
            _menuManager.OnSelectBackground += BackgroundSelectedHandler;
            _menuManager.OnFreeFormSelected += FreeFormSelectedHandler;

            _menuManager.OnShowRewardedAd += ShowRewardedAdHandler;
            _admob.AdDone += AdmobAdDone;

            _menuCallbacksAttached = true;
        }
        #endregion

        /// <summary>
        /// Makes at most one transition per frame; a waiting state does nothing on a frame where
        /// its subsystem or flag is not ready.
        /// </summary>
        void Update()
        {
            // State machine!
            switch(_state)
            {
                // Go has been called: load local data, default to trace mode and attach the
                // handlers before the first subsystem starts.
                case STATE.LIMBO:
                    if(_go)
                    {
                        _go = false;
                        // Loaded first, so later steps that read the saved selections see them.
                        LocalData.Load();
                        // Trace is the default, so GOING_TO_LEVEL_SELECT opens level select unless
                        // a later branch switches to free form.
                        SessionData.GameMode = GameRoot.GAME_MODE.TRACE;
                        AttachMenuCallback();
                        _state = STATE.INITIALIZING_GRAPHICS;
                    }
                    break;

                // Each start-up step polls IsReady and only then starts the next subsystem:
                // graphics, then stores, then the level manager.
                case STATE.INITIALIZING_GRAPHICS:
                    if(Ixrito.Graphics.GraphicsManager.IsReady())
                    {
                        _storeManager.Go();
                        _state = STATE.LOADING_STORES;
                    }
                    break;

                case STATE.LOADING_STORES:
                    if(_storeManager.IsReady())
                    {
                        _levelManager.Go();
                        _state = STATE.INITIALIZING_LEVELMANAGER;
                    }
                    break;

                // Once levels are loaded, reload the save if a previous instance asked for it,
                // build the tutorial from the save, and sync first when signed in with local data
                // that differs from the last synced copy.
                case STATE.INITIALIZING_LEVELMANAGER:
                    {
                        if(_levelManager.IsReady())
                        {
                            // Si on a remis en place la save fournie lors d'un login d'un autre device
                            if (PersistentData.Reload)
                            {
                                // Cleared before loading, so the reload happens once per request
                                // from RETURNING_FROM_SYNC.
                                PersistentData.Reload = false;
                                PersistenceManager<Ixrito.Persistence.SyncData>.Load();
                            }

                            // Le tutoriel doit maintenant avoir le bon état.
                            _tutorial = new Tutorial();
                            _tutorial.Initialize(PersistenceManager<Ixrito.Persistence.SyncData>.Data.Tutorial);

                            // Vérifier si on doit syncer au démarrage
                            if(
                                Ixrito.GPG.GPGInterface.IsAuthenticated() && 
                                !PersistenceManager<Ixrito.Persistence.SyncData>.Data.IsEqual(Ixrito.GPG.GPGSync<Ixrito.Persistence.SyncData>.LastSyncedData, true))
                            {
                                // A sync started here resumes at LOADING through
                                // RETURNING_FROM_SYNC, which keeps the loading camera on for that
                                // return.
                                _syncDone = false;
                                _resetGame = false;
                                _gpgSync.OnSyncDone += OnSyncDone;
                                _gpgSync.Sync(PersistenceManager<Ixrito.Persistence.SyncData>.Data);
                                _syncReturnState = STATE.LOADING;
                                _menuManager.ShowSyncingIndicator(true);
                                _state = STATE.SYNCING;
                            }
                            else
                            {
                                _state = STATE.LOADING;
                            }
                        }
                    }
                    break;

                // Runs for a single frame: hooks the level-selection and camera-arrival events,
                // checks the selections against the save, starts the menu manager and moves on.
                // The check's result is not used here; any reset it makes has already been applied
                // to LocalData.
                case STATE.LOADING:
                    _menuManager.OnLevelSelected += LevelSelected;
                    _menuManager.OnSelectLevel += OnGoToLevelSelectMenu;

                    VerifyLocalDataAndSelections();

                    _menuManager.Go();
                    _state = STATE.INITIALIZING_MENU_MANAGER;

                    // Marks the first run as handled, so later passes see it false.
                    if (PersistenceManager<Ixrito.Persistence.SyncData>.RunForTheFirstTime)
                    {
                        PersistenceManager<Ixrito.Persistence.SyncData>.RunForTheFirstTime = false;
                    }

                    _cameraMover.OnArrived += OnCameraDone;

                    break;

                // When the menu manager is ready, ReturnState picks the first screen: a fresh
                // launch opens the language or start menu, and a return from play goes to level
                // select, possibly after an ad.
                case STATE.INITIALIZING_MENU_MANAGER:
                    if(_menuManager.IsReady())
                    {
                        _menuManager.SetTutorial(_tutorial);
                        _menuManager.ShowMoneyLabel(true);

                        switch (ReturnState) {

                            // Fresh launch: uncover the menus at once, since no ad or camera move
                            // is pending.
                            case GAME_RETURN_STATE.FROM_NOWHERE:
                                _loadingCamera.enabled = false;
                                
                                // The language menu is shown only until a language has been
                                // chosen; after that, a fresh launch goes straight to the start
                                // menu.
                                if (Texts.LanguageNeverSet)
                                {
                                    _menuManager.ShowMenu(MenuManager.MENU.LANGUAGE, true, false);
                                    _state = STATE.SHOWING_INITIAL_LANGUAGE_MENU;
                                }
                                else
                                {
                                    _menuManager.ShowMenu(MenuManager.MENU.START_MENU, true, true);
                                    _state = STATE.SHOWING_START_MENU;
                                }
                                break;
                                
                            case GAME_RETURN_STATE.FROM_FREE_FORM:
                            case GAME_RETURN_STATE.FROM_GAME:
                                // A tutorial still at step 0 sends the player back to the start
                                // menu, whose Start button relaunches the first tutorial level.
                                if (!_tutorial.IsCompleted() && _tutorial.Step == 0)
                                {
                                    _loadingCamera.enabled = false;
                                    _menuManager.ShowMenu(MenuManager.MENU.START_MENU, true, true);
                                    _state = STATE.SHOWING_START_MENU;
                                } else
                                {
                                    // LIMBO reset the mode to trace, so a return from free form
                                    // must restore it here for GOING_TO_LEVEL_SELECT to open the
                                    // free-form menu.
                                    if (ReturnState == GAME_RETURN_STATE.FROM_FREE_FORM) {
                                        SessionData.GameMode = GameRoot.GAME_MODE.FREE_FORM;
                                    }

                                    // Pub
                                    if (!Main.NoAds && AdCounter >= 2)
                                    {
                                        // Interstitials play on every third return. With AdCounter
                                        // at 0, the first return makes it 1, the second makes it
                                        // 2, and the third finds 2, shows an ad and resets it to
                                        // 0. The Unity Ads video placement is preferred, and Admob
                                        // is shown when it is not ready.
                                        if (UnityEngine.Advertisements.Advertisement.IsReady("video"))
                                        {
                                            AdCounter = 0;
                                            var options = new UnityEngine.Advertisements.ShowOptions { resultCallback = AdDone };
                                            UnityEngine.Advertisements.Advertisement.Show("video", options);
                                        } else
                                        {
                                            // Admob reports completion through AdmobAdDone, which
                                            // raises the same _adDone flag.
                                            AdCounter = 0;
                                            _admob.Show();
                                        }


                                    } else
                                    {
                                        // No ad this time: count the return and mark the ad step
                                        // done, so SHOWING_AD proceeds on the next frame.
                                        ++AdCounter;
                                        _adDone = true;
                                    }

                                    // Entered whether or not an ad is playing; SHOWING_AD waits on
                                    // _adDone in both cases.
                                    _state = STATE.SHOWING_AD;
                                    
                                }
                                break;
                        }
                    }
                    
                    break;

                // Waits for either ad callback or the no-ad path, then moves the camera to level
                // select with the title bar shown.
                case STATE.SHOWING_AD:
                    if (_adDone)
                    {
                        _menuManager.ShowTitleBar(true);
                        _loadingCamera.enabled = false;
                        // The game was started from the hub once the tutorial lets the player in.
                        if (HubIsOpen())
                        {
                            _levelSelectReturnState = STATE.GOING_TO_HUB_MENU;
                        }
                        ChangeState(STATE.GOING_TO_LEVEL_SELECT);
                    }
                    break;

                // A first-launch language choice leads to the start menu, not to the options menu.
                case STATE.SHOWING_INITIAL_LANGUAGE_MENU:
                    if(_languageSelected)
                    {
                        _languageSelected = false;
                        _menuManager.ShowMenu(MenuManager.MENU.LANGUAGE, false, true);
                        _menuManager.ShowMenu(MenuManager.MENU.START_MENU, true, true);
                        _state = STATE.SHOWING_START_MENU;
                    }

                    break;

                // Opened from the options menu, so both a choice and Back return there without a
                // camera move.
                case STATE.SHOWING_LANGUAGE_MENU:
                    if(_languageSelected || _back)
                    {
                        _back = false;
                        _languageSelected = false;
                        _menuManager.ShowMenu(MenuManager.MENU.LANGUAGE, false, true);
                        _menuManager.ShowMenu(MenuManager.MENU.OPTIONS_MENU, true, true);
                        _state = STATE.SHOWING_OPTIONS_MENU;
                    }

                    break;

                case STATE.SHOWING_START_MENU:
                {
                    // Start button: at tutorial step 0 the first tutorial level is loaded
                    // directly; otherwise the camera moves to level select.
                    if(_startGame)
                    {
                        _startGame = false;
                        _menuManager.ShowMenu(MenuManager.MENU.START_MENU, false, true);

                        if(!_tutorial.IsCompleted() && _tutorial.Step == 0)
                        {
                            // Fixes the selection on the first tutorial level and fills the
                            // session data the game scene reads.
                            PersistentData.SetSelectedLevel("T_001", "T_002");
                            SessionData.Settings = _levelManager.GetSettings("T_001");
                            SessionData.LevelItem = _levelManager.GetStoreItem("T_001");

                            SessionData.GameMode = GameRoot.GAME_MODE.TRACE;
                            _state = STATE.START_LOADING_GAME;
                        }
                        else
                        {
                            // The title bar is shown here because it is hidden while the start
                            // menu is up.
                            _menuManager.ShowTitleBar(true);
                            ChangeState(STATE.GOING_TO_LEVEL_SELECT);
                        }
                    }
                    else if(_showExitConfirm || Input.GetKeyDown(KeyCode.Escape))
                    {
                        // Clear Yes and No so a stale click cannot answer the dialog the moment it
                        // opens. Input.GetKeyDown is true only on the frame the key goes down, so
                        // the same Escape press cannot also trigger the dialog's Escape-as-No
                        // branch on the next frame.
                        _showExitConfirm = false;
                        _yes = false;
                        _no = false;
                        _menuManager.ShowMenu(MenuManager.MENU.START_MENU, false, true);
                        _menuManager.ShowMenu(MenuManager.MENU.EXIT_CONFIRM, true, true);
                        _exitConfirmReturnState = STATE.SHOWING_START_MENU;
                        _state = STATE.SHOWING_EXIT_CONFIRM;
                    }

                    break;
                }

               // Waits for the camera move ChangeState began, then opens level select in trace
               // mode or the free-form menu otherwise.
               case STATE.GOING_TO_LEVEL_SELECT:
                {
                    if(_cameraDone)
                    {
                        _cameraDone = false;

                        if(SessionData.GameMode == GameRoot.GAME_MODE.TRACE)
                        {
                            _menuManager.ShowMenu(MenuManager.MENU.LEVEL_SELECTION, true, true);
                            _state = STATE.SHOWING_LEVEL_SELECT;
                        }
                        else
                        {
                            _menuManager.ShowMenu(MenuManager.MENU.FREE_FORM_MENU, true, true);
                            _state = STATE.SHOWING_FREE_FORM_MENU;
                        }
                    }

                    break;
                }

                case STATE.SHOWING_LEVEL_SELECT:
                {
                    if(_levelSelected) 
                    {
                        _levelSelected = false;
                        _menuManager.ShowMenu(MenuManager.MENU.LEVEL_SELECTION, false, true);

                        // Before the hub opens (tutorial not completed and below step 2), picking
                        // a level goes straight into the game; afterwards it returns to the hub,
                        // whose Start button launches the game.
                        if(!HubIsOpen())
                        {
                            // The tutorial forces the level.
                            _state = STATE.START_LOADING_GAME;
                        }
                        else
                        {
                            ChangeState(STATE.GOING_TO_HUB_MENU);
                        }
                    }
                    else if (_showFreeFormMenu)
                    {
                        // Swaps menus in place: both screens are reached through the same LEVEL
                        // camera position, so no camera move is started.
                        _showFreeFormMenu = false;
                        _menuManager.ShowMenu(MenuManager.MENU.LEVEL_SELECTION, false, true);
                        _menuManager.ShowMenu(MenuManager.MENU.FREE_FORM_MENU, true, true);
                        _state = STATE.SHOWING_FREE_FORM_MENU;
                    }
                    else if (_back)
                    {
                        _back = false;
                        _menuManager.ShowMenu(MenuManager.MENU.LEVEL_SELECTION, false, true);
                        // Only the start-menu return needs its panels restored here;
                        // GOING_TO_HUB_MENU shows its own panels once the camera arrives.
                        if (_levelSelectReturnState == STATE.SHOWING_START_MENU)
                        {
                            _menuManager.ShowTitleBar(false);
                            _menuManager.ShowMenu(MenuManager.MENU.START_MENU, true, true);
                        }
                        ChangeState(_levelSelectReturnState);
                    }

                    break;
                }

                case STATE.SHOWING_FREE_FORM_MENU: {
                        // Background buy, change and final selection all rely on _backgroundID
                        // from the last change event; only the final selection leaves this menu.
                        if (_buyBackground) {
                            _buyBackground = false;
                            _menuManager.BuyBackground(_backgroundID);
                        } else if (_backgroundChanged) {
                            _backgroundChanged = false;
                            _menuManager.SetSelectedBackground(_backgroundID);
                            _menuManager.UpdateMenuBar();
                        } else if (_backgroundSelected) {
                            _backgroundSelected = false;
                            _menuManager.ShowMenu(MenuManager.MENU.FREE_FORM_MENU, false, true);
                            // Le joueur a choisi son fond, on peut passer en mode Free Form
                            SessionData.GameMode = GameRoot.GAME_MODE.FREE_FORM;
                            // The session background comes from the saved selection, not from
                            // _backgroundID.
                            SessionData.Background = _backgroundStore.GetBackground(LocalData.SelectedBackground);
                            ChangeState(STATE.GOING_TO_HUB_MENU);
                        } else if (_showLevelSelect) {
                            _showLevelSelect = false;
                            _menuManager.ShowMenu(MenuManager.MENU.FREE_FORM_MENU, false, true);
                            // Returns to level select without a camera move, since both menus
                            // share the LEVEL camera position.
                            _menuManager.ShowMenu(MenuManager.MENU.LEVEL_SELECTION, true, true);
                            _state = STATE.SHOWING_LEVEL_SELECT;
                        }

                        break;
                    }

                // Shows the menu bar and plane selection once the camera reaches the hub; the
                // money button appears only after the tutorial is completed.
                case STATE.GOING_TO_HUB_MENU:
                    {
                        if(_cameraDone)
                        {
                            _cameraDone = false;
                            _menuManager.ShowMenu(MenuManager.MENU.BAR, true, true);
                            _menuManager.ShowMenu(MenuManager.MENU.SELECT_PLANE, true, true);
                            _menuManager.UpdateMenuBar();

                            if(_tutorial.IsCompleted())
                            {
                                _menuManager.ShowMoneyButton(true);
                            }


                            _state = STATE.SHOWING_HUB_MENU;
                        }

                        break;
                    }

                // Hub input is handled one flag per frame in this order, and other raised flags
                // wait for later frames. Most branches that leave the hub hide the bar and plane
                // selection first.
                case STATE.SHOWING_HUB_MENU:
                    {
                        // Start from the hub goes straight to loading the game, without passing
                        // through level select.
                        if(_startGame)
                        {
                            _startGame = false;
                            _menuManager.ShowMenu(MenuManager.MENU.BAR, false, true);
                            _menuManager.ShowMenu(MenuManager.MENU.START_MENU, false, true);
                            _state = STATE.START_LOADING_GAME;
                        }
                        else if (_showRewardedAd)
                        {
                            // The check for an available rewarded video happens in its own state,
                            // after the hub panels are hidden.
                            _showRewardedAd = false;
                            _menuManager.ShowMenu(MenuManager.MENU.BAR, false, true);
                            _menuManager.ShowMenu(MenuManager.MENU.SELECT_PLANE, false, true);
                            _state = STATE.CHECKING_FOR_REWARDED_AD;
                        }
                        else if(_showLevelSelect)
                        {
                            _showLevelSelect = false;
                            _menuManager.ShowMenu(MenuManager.MENU.BAR, false, true);
                            _menuManager.ShowMenu(MenuManager.MENU.SELECT_PLANE, false, true);
                            // Back from level select must now return to the hub, not to the start
                            // menu.
                            _levelSelectReturnState = STATE.GOING_TO_HUB_MENU;
                            ChangeState(STATE.GOING_TO_LEVEL_SELECT);
                        }
                        else if(_showExitConfirm || Input.GetKeyDown(KeyCode.Escape))
                        {
                            _showExitConfirm = false;
                            _yes = false;
                            _no = false;
                            _menuManager.ShowMenu(MenuManager.MENU.BAR, false, true);
                            _menuManager.ShowMenu(MenuManager.MENU.SELECT_PLANE, false, true);
                            _menuManager.ShowMenu(MenuManager.MENU.EXIT_CONFIRM, true, true);
                            _exitConfirmReturnState = STATE.GOING_TO_HUB_MENU;
                            _state = STATE.SHOWING_EXIT_CONFIRM;
                        }
                        else if(_showOptions)
                        {
                            _showOptions = false;
                            _menuManager.ShowMenu(MenuManager.MENU.BAR, false, true);
                            _menuManager.ShowMenu(MenuManager.MENU.SELECT_PLANE, false, true);
                            _menuManager.ShowMenu(MenuManager.MENU.OPTIONS_MENU, true, true);
                            _state = STATE.SHOWING_OPTIONS_MENU;
                        }
                        else if(_planeBought)
                        {
                            // A purchase may unlock achievements, so scores are reported right
                            // away; SYNCING_SCORE then saves, and RETURNING_FROM_SYNC moves the
                            // camera back to the hub.
                            _planeBought = false;

                            // Débloquer achievments
                            UnlockAchievements();

                            _menuManager.ShowSyncingIndicator(true);
                            _menuManager.ShowMenu(MenuManager.MENU.BAR, false, true);
                            _menuManager.ShowMenu(MenuManager.MENU.SELECT_PLANE, false, true);
                            _syncScoreDone = false;
                            _gpgScoreReporter.OnSynced += ScoreSyncDone;
                            _gpgScoreReporter.Sync();
                            _syncReturnState = STATE.GOING_TO_HUB_MENU;
                            _state = STATE.SYNCING_SCORE;
                        }
                        else if(_showCharacterShop)
                        {
                            _showCharacterShop = false;
                            _menuManager.ShowMenu(MenuManager.MENU.BAR, false, true);
                            _menuManager.ShowMenu(MenuManager.MENU.SELECT_PLANE, false, true);
                            ChangeState(STATE.GOING_TO_CHARACTER_SHOP);
                        }
                        else if(_showSmokeShop)
                        {
                            _showSmokeShop = false;
                            _menuManager.ShowMenu(MenuManager.MENU.BAR, false, true);
                            _menuManager.ShowMenu(MenuManager.MENU.SELECT_PLANE, false, true);
                            ChangeState(STATE.GOING_TO_SMOKE_SHOP);
                        }
                        else if(_showPaintjobShop)
                        {
                            _showPaintjobShop = false;
                            _menuManager.ShowMenu(MenuManager.MENU.BAR, false, true);
                            _menuManager.ShowMenu(MenuManager.MENU.SELECT_PLANE, false, true);
                            ChangeState(STATE.GOING_TO_PAINTJOB_SHOP);
                        }
                        else if(_showGoogleButtons)
                        {
                            // Signed in: the button only toggles the slide bar of GPG buttons.
                            // Signed out: it starts a login that returns to the hub when done.
                            _showGoogleButtons = false;

                            if(Ixrito.GPG.GPGInterface.IsAuthenticated())
                            {
                                _slideBar.Toggle();
                            }
                            else
                            {
                                // Unsubscribed again in AUTHENTICATING once the login attempt
                                // ends.
                                Ixrito.GPG.GPGInterface.OnAuthenticated += OnAuthenticated;
                                _loginFromMenuBar = true;
                                _menuManager.ShowMenu(MenuManager.MENU.BAR, false, true);
                                _menuManager.ShowMenu(MenuManager.MENU.SELECT_PLANE, false, true);
                                _state = STATE.STARTING_AUTHENTICATION;
                            }
                        }
                        else if(_showAchievements)
                        {
                            _showAchievements = false;
                            // The slide bar is retracted before each GPG screen opens.
                            _slideBar.Retract();

                            Ixrito.GPG.GPGInterface.ShowAchievements();
                        }
                        else if(_showLeaderboards)
                        {
                            _showLeaderboards = false;
                            _slideBar.Retract();
                            Ixrito.GPG.GPGInterface.ShowLeaderboards();
                        }
                        else if(_showQuests)
                        {
                            _showQuests = false;
                            _slideBar.Retract();
                            Ixrito.GPG.GPGInterface.ShowQuests();
                        }
                    
                        break;
                    }
                  

                // Reached only from the hub; if no rewarded video is ready, the player goes
                // straight back.
                case STATE.CHECKING_FOR_REWARDED_AD:
                    if (UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"))
                    {
                        // Cleared so that only this video's callback can end SHOWING_REWARDED_AD.
                        _addRewardCredits = false;
                        var options = new UnityEngine.Advertisements.ShowOptions { resultCallback = AddRewardCredits };
                        UnityEngine.Advertisements.Advertisement.Show("rewardedVideo", options);
                        _state = STATE.SHOWING_REWARDED_AD;
                    } else
                    {
                        ChangeState(STATE.GOING_TO_HUB_MENU);
                    }
                    break;

                // Waits until the rewarded-video callback fires. A video watched to the end gives
                // the player 750 blocks, and NoAds stops interstitials for the rest of the process.
                case STATE.SHOWING_REWARDED_AD:
                    // Any other result, such as a skipped video, still returns to the hub but
                    // grants nothing.
                    if (_addRewardCredits)
                    {
                        _addRewardCredits = false;
                        if (_rewardEarned)
                        {
                            Main.NoAds = true;
                            PersistenceManager<Ixrito.Persistence.SyncData>.AddBlocks(750);
                        }
                        ChangeState(STATE.GOING_TO_HUB_MENU);
                    }
                    break;

                // The three shops follow one pattern: wait for the camera, show the shop, and on
                // Back hide it and return to the hub through ChangeState.
                case STATE.GOING_TO_PAINTJOB_SHOP:
                    {
                        if(_cameraDone)
                        {
                            _cameraDone = false;
                            _menuManager.ShowMenu(MenuManager.MENU.PAINTJOB_MENU, true, true);
                            _state = STATE.SHOWING_PAINTJOB_SHOP;
                        }

                        break;
                    }

                case STATE.SHOWING_PAINTJOB_SHOP:
                    {
                        if(_back)
                        {
                            _back = false;
                            _menuManager.ShowMenu(MenuManager.MENU.PAINTJOB_MENU, false, true);
                            ChangeState(STATE.GOING_TO_HUB_MENU);
                        }

                        break;
                    }

                case STATE.GOING_TO_SMOKE_SHOP:
                    {
                        if(_cameraDone)
                        {
                            _cameraDone = false;
                            _menuManager.ShowMenu(MenuManager.MENU.TRAIL_MENU, true, true);
                            _state = STATE.SHOWING_SMOKE_SHOP;
                        }

                        break;
                    }

                case STATE.SHOWING_SMOKE_SHOP:
                    {
                        if(_back)
                        {
                            _back = false;
                            _menuManager.ShowMenu(MenuManager.MENU.TRAIL_MENU, false, true);
                            ChangeState(STATE.GOING_TO_HUB_MENU);
                        }

                        break;
                    }

                // The camera target for this move depends on the plane model; ChangeState chooses
                // it.
                case STATE.GOING_TO_CHARACTER_SHOP:
                    {
                        if(_cameraDone)
                        {
                            _cameraDone = false;
                            _menuManager.ShowMenu(MenuManager.MENU.CHARACTER_MENU, true, true);
                            _state = STATE.SHOWING_CHARACTER_SHOP;
                        }
                    
                        break;
                    }

                case STATE.SHOWING_CHARACTER_SHOP:
                    {
                        if(_back)
                        {
                            _back = false;
                            _menuManager.ShowMenu(MenuManager.MENU.CHARACTER_MENU, false, true);
                            ChangeState(STATE.GOING_TO_HUB_MENU);
                        }                    
                    
                        break;
                    }

                // Back goes to the hub with a camera move, and the language menu opens in place.
                // The login button logs in when signed out, and syncs then logs out when signed
                // in.
                case STATE.SHOWING_OPTIONS_MENU:
                    {
                        if(_back)
                        {
                            _back = false;
                            _menuManager.ShowMenu(MenuManager.MENU.OPTIONS_MENU, false, true);
                            ChangeState(STATE.GOING_TO_HUB_MENU);
                        }
                        else if(_showLanguageMenu)
                        {
                            _showLanguageMenu = false;
                            _menuManager.ShowMenu(MenuManager.MENU.OPTIONS_MENU, false, true);
                            _menuManager.ShowMenu(MenuManager.MENU.LANGUAGE, true, true);
                            _state = STATE.SHOWING_LANGUAGE_MENU;
                        }
                        else if(_login)
                        {
                            _login = false;
                            _menuManager.ShowMenu(MenuManager.MENU.OPTIONS_MENU, false, true);

                            // On ne syncronise pas, on demande simplement login et on met la save en place
                            if(!Ixrito.GPG.GPGInterface.IsAuthenticated())
                            {
                                // Lancer connexion
                                Ixrito.GPG.GPGInterface.OnAuthenticated += OnAuthenticated;
                                // OnAuthenticated was subscribed just above; AUTHENTICATING
                                // removes it once login ends.
                                _state = STATE.STARTING_AUTHENTICATION;
                            }
                            else
                            {
                                // Lancer synchro
                                _syncDone = false;
                                _resetGame = false;
                                _gpgSync.OnSyncDone += OnSyncDone;
                                _gpgSync.Sync(PersistenceManager<Ixrito.Persistence.SyncData>.Data);
                                // Tells SYNCING to log out after this sync, which makes the button
                                // a sign-out when already signed in.
                                _logout = true;
                                _menuManager.ShowSyncingIndicator(true);
                                _syncReturnState = STATE.SHOWING_OPTIONS_MENU;
                                _state = STATE.SYNCING;
                            }
                        }

                        break;
                    }

                // Runs for a single frame before the game scene: sets the trail and marker modes,
                // covers the screen, records where to return, saves, and syncs first if signed in
                // with unsynced changes.
                case STATE.START_LOADING_GAME: 
                    {
                        SessionData.SmokeMode = SmokeGrid.SMOKE_MODE.TRAIL;
                        SessionData.MarkerMode = SmokeGrid.MARKER_MODE.MARKERS_ON;

                        // Covers the menus while the scene change or sync is pending.
                        _loadingCamera.enabled = true;

                        if (SessionData.GameMode == GameRoot.GAME_MODE.TRACE) {
                            // A later instance of this class reads this in
                            // INITIALIZING_MENU_MANAGER.
                            ReturnState = GAME_RETURN_STATE.FROM_GAME;
                        } else {
                            ReturnState = GAME_RETURN_STATE.FROM_FREE_FORM;
                        }
                        // Local data is saved only if still dirty, then the synced save is written
                        // if dirty, so pending changes are written before the scene changes.
                        if(LocalData.Dirty)
                        {
                            // Si game manager n'a pas pris le relai
                            LocalData.Save();
                            LocalData.Dirty = false;
                        }
                    
                        // Ensure saved if needed
                        PersistenceManager<Ixrito.Persistence.SyncData>.SaveIfDirty(true);

                        // Vérifier si on doit syncer
                        if(
                            Ixrito.GPG.GPGInterface.IsAuthenticated() && 
                            !PersistenceManager<Ixrito.Persistence.SyncData>.Data.IsEqual(Ixrito.GPG.GPGSync<Ixrito.Persistence.SyncData>.LastSyncedData, true))
                        {
                            // When a sync runs, RETURNING_FROM_SYNC sets the loading text before
                            // resuming at LOADING_GAME.
                            _syncDone = false;
                            _resetGame = false;
                            _gpgSync.OnSyncDone += OnSyncDone;
                            _gpgSync.Sync(PersistenceManager<Ixrito.Persistence.SyncData>.Data);
                            _menuManager.ShowSyncingIndicator(true);
                            _syncReturnState = STATE.LOADING_GAME;
                            _state = STATE.SYNCING;
                        }
                        else
                        {
                            _loadingMessage.SetText(Texts.TEXTS.LOADING);
                            _state = STATE.LOADING_GAME;
                        }
                        
                        break;
                    }

                // Unity's LoadScene completes on a later frame; no next state is set here.
                case STATE.LOADING_GAME:
                    SceneManager.LoadScene("smokegrid");
                    break;

                // Yes saves and quits, syncing first when signed in with unsynced changes; No or
                // Escape restores the menu that opened the dialog.
                case STATE.SHOWING_EXIT_CONFIRM:
                {
                    if(_yes)
                    {
                        _yes = false;
                        _menuManager.ShowMenu(MenuManager.MENU.EXIT_CONFIRM, false, true);

                        // Quitter
                        if(LocalData.Dirty)
                        {
                            // Si game manager n'a pas pris le relai
                            LocalData.Save();
                            LocalData.Dirty = false;
                        }
                    
                        // Ensure saved if needed
                        PersistenceManager<Ixrito.Persistence.SyncData>.SaveIfDirty(true);
   
                        // Vérifier si on doit syncer
                        if(
                            Ixrito.GPG.GPGInterface.IsAuthenticated() && 
                            !PersistenceManager<Ixrito.Persistence.SyncData>.Data.IsEqual(Ixrito.GPG.GPGSync<Ixrito.Persistence.SyncData>.LastSyncedData, true))
                        {
                            // The loading camera with no text hides the menus while the exit sync
                            // runs.
                            _loadingMessage.SetText(Texts.TEXTS.NONE);
                            _loadingCamera.enabled = true;
                            _menuManager.ShowSyncingIndicator(true);
                            _syncDone = false;
                            // Cleared so that only the value OnSyncDone sets for this sync decides
                            // whether SYNCING saves again.
                            _save = false;
                            _resetGame = false;
                            _gpgSync.OnSyncDone += OnSyncDone;
                            _gpgSync.Sync(PersistenceManager<Ixrito.Persistence.SyncData>.Data);
                            _syncReturnState = STATE.EXITING;
                            _state = STATE.SYNCING;
                        }
                        else
                        {
                            // Nothing to sync: quit at once; EXITING only idles.
                            _state = STATE.EXITING;
                            Quit();
                        }
                    }
                    else if(_no || Input.GetKeyDown(KeyCode.Escape))
                    {
                        // Escape also answers No here.
                        _no = false;
                        _menuManager.ShowMenu(MenuManager.MENU.EXIT_CONFIRM, false, true);

                        // Remettre menu en place
                        if(_exitConfirmReturnState == STATE.SHOWING_START_MENU)
                        {
                            // For the hub, ChangeState to GOING_TO_HUB_MENU also moves the camera
                            // and saves, and the arrival shows the bar and plane panels again.
                            _menuManager.ShowMenu(MenuManager.MENU.START_MENU, true, true);
                        }
                        else if(_exitConfirmReturnState == STATE.GOING_TO_HUB_MENU)
                        {
                            _menuManager.ShowMenu(MenuManager.MENU.SELECT_PLANE, true, true);
                            _menuManager.ShowMenu(MenuManager.MENU.BAR, true, true);
                        }

                        ChangeState(_exitConfirmReturnState);
                    }

                    break;
                }

                // Lasts one frame: clears the done flag before Login, so only the callback for
                // this attempt ends AUTHENTICATING.
                case STATE.STARTING_AUTHENTICATION:
                {
                    _authenticationDone = false;
                    Ixrito.GPG.GPGInterface.Login();
                    _state = STATE.AUTHENTICATING;

                    break;
                }

                // The callback's success argument is ignored; IsAuthenticated decides whether to
                // sync or to go back.
                case STATE.AUTHENTICATING:
                {
                    if(_authenticationDone)
                    {
                        _authenticationDone = false;
                        // Unsubscribed so a later login attempt does not stack handlers.
                        Ixrito.GPG.GPGInterface.OnAuthenticated -= OnAuthenticated;

                        // Sync!
                        if(Ixrito.GPG.GPGInterface.IsAuthenticated())
                        {
                            _syncDone = false;
                            _resetGame = false;
                            _gpgSync.OnSyncDone += OnSyncDone;
                            _gpgSync.Sync(PersistenceManager<Ixrito.Persistence.SyncData>.Data);
                            _menuManager.ShowSyncingIndicator(true);

                            // Chooses where the sync after login resumes: the hub for a menu-bar
                            // login, otherwise the options menu.
                            if(_loginFromMenuBar)
                            {
                                _loginFromMenuBar = false;
                                _syncReturnState = STATE.GOING_TO_HUB_MENU;
                            }
                            else
                            {
                                _syncReturnState = STATE.SHOWING_OPTIONS_MENU;
                            }
                        
                            _state = STATE.SYNCING;
                        }
                        else
                        {
                            // Login failed: return to the screen it started from, without a sync.
                            if(_loginFromMenuBar)
                            {
                                _loginFromMenuBar = false;
                                ChangeState(STATE.GOING_TO_HUB_MENU);
                            }
                            else
                            {
                                _menuManager.ShowMenu(MenuManager.MENU.OPTIONS_MENU, true, true);
                                _state = STATE.SHOWING_OPTIONS_MENU;
                            }
                        }
                    }

                    break;
                }

                // After a sync, the outcomes are checked in order: exit, logout, newer cloud save,
                // reset, and otherwise a score report. A save the sync requested is written first,
                // so it also happens before quitting.
                case STATE.SYNCING:
                {
                    if(_syncDone)
                    {
                        _syncDone = false;
                        // Removed after each sync, because every sync path adds it again before
                        // calling Sync.
                        _gpgSync.OnSyncDone -= OnSyncDone;

                        // Un save s'est-il produit durant la synchronisation?
                        if(_save)
                        {
                            _save = false;
                            PersistenceManager<Ixrito.Persistence.SyncData>.Save(false);
                        }

                        // Exit comes first among the outcomes, so the app quits even if the sync
                        // asked for a reset.
                        if(_syncReturnState == STATE.EXITING)
                        {
                            Quit();
                            _state = STATE.EXITING;
                        }
                        else if(_logout)
                        {
                            // Sign-out requested from the options menu: the data is kept, and
                            // RETURNING_FROM_SYNC resumes there.
                            _logout = false;
                            Ixrito.GPG.GPGInterface.LogOut();
                            _state = STATE.RETURNING_FROM_SYNC;
                        }
                        else if(_cloudSaveIsFromNewerBuild)
                        {
                            // Restart the game with default values. We don't want this save to be saved again, it's a newer one on another phone
                            _cloudSaveIsFromNewerBuild = false;
                            // The reset reuses the _resetGame path in RETURNING_FROM_SYNC, which
                            // reloads the scene.
                            Analytics.CustomEvent("Cloud.Save.Newer");
                            Ixrito.GPG.GPGInterface.LogOut();
                            _resetGame = true;
                            _state = STATE.RETURNING_FROM_SYNC;
                        }
                        else if(_resetGame)
                        {
                            // The user has two different saves on two devices. Start from scratch
                            _state = STATE.RETURNING_FROM_SYNC;
                        }
                        else
                        {
                            // Sync score
                            _syncScoreDone = false;
                            // Normal sync: report scores next; SYNCING_SCORE removes this handler
                            // when done.
                            _gpgScoreReporter.OnSynced += ScoreSyncDone;

                            _gpgScoreReporter.Sync();
                            _state = STATE.SYNCING_SCORE;
                        }
                    }
                    
                    break;
                }

                // Saves after scores are reported, then resumes through RETURNING_FROM_SYNC.
                case STATE.SYNCING_SCORE:
                {
                    if(_syncScoreDone)
                    {
                        // Unsubscribed, because each score report subscribes again.
                        _syncScoreDone = false;
                        _gpgScoreReporter.OnSynced -= ScoreSyncDone;
                        // Save if dirty, the achievements score may have changed
                        PersistenceManager<Ixrito.Persistence.SyncData>.SaveIfDirty(true);
                        
                        _state = STATE.RETURNING_FROM_SYNC;
                    }
                    break;
                }

                // VerifyLocalDataAndSelections runs before _resetGame is tested, so selections are
                // checked even when a reset is already due. A failed check or a reset sets
                // PersistentData.Reload and reloads the active scene, and the new instance reloads
                // the save in INITIALIZING_LEVELMANAGER.
                case STATE.RETURNING_FROM_SYNC:
                {
                    // Verifier si le niveau suivant est bien débloqué
                    if(!VerifyLocalDataAndSelections() || _resetGame)
                    {
                        _resetGame = false;
                        // Tells the reloaded instance to reload the synced save before it builds
                        // the tutorial.
                        PersistentData.Reload = true;
                        Debug.Log("ZERO_FLAG - reset");
                        // Redémarrer au complet
                        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
                        _state = STATE.RESETTING;
                    }
                    else
                    {
                        // Returns to LOADING or LOADING_GAME keep the loading camera on and show
                        // the loading text; every other return uncovers the menus.
                        if(_syncReturnState != STATE.LOADING_GAME && _syncReturnState != STATE.LOADING)
                        {
                            _loadingCamera.enabled = false;
                        }
                        else
                        {
                            _loadingMessage.SetText(Texts.TEXTS.LOADING);
                        }

                        // The options menu was hidden when the login began, so it is shown again;
                        // the other return states need no panels here or show their own.
                        if(_syncReturnState == STATE.SHOWING_OPTIONS_MENU)
                        {
                            _menuManager.ShowMenu(MenuManager.MENU.OPTIONS_MENU, true, true);
                        }

                        _menuManager.ShowSyncingIndicator(false);

                        // ChangeState starts the camera move and save when resuming at
                        // GOING_TO_HUB_MENU.
                        ChangeState(_syncReturnState);
                    }
                    break;
                }

                // Application.Quit has been requested; nothing more to do.
                case STATE.EXITING:
                    // On arrive ici, on attends juste le vrai quit
                    break;
            }
        }

        /// <summary>
        /// Writes the tutorial step and completion state to the debug text, when both the text mesh
        /// and the tutorial exist.
        /// </summary>
        private void ShowDebugInfo()
        {
            if(_tutorialDebug != null && _tutorial != null)
            {
                _tutorialDebug.text = string.Format("Tutorial step: {0} Completed:{1}"
                        , _tutorial.Step, _tutorial.IsCompleted());
            }
        }

        #region Event Handlers
        /// <summary>
        /// Subscribed in LOADING rather than in AttachMenuCallback.
        /// </summary>
        void LevelSelected()
        {
            _levelSelected = true;
        }

        /// <summary>
        /// Subscribed in LOADING; it serves both the hub's level-select request and the free-form
        /// menu's switch to level select.
        /// </summary>
        void OnGoToLevelSelectMenu()
        {
            _showLevelSelect = true;
        }

        void OnShowExitConfirm()
        {
            _showExitConfirm = true;
        }

        /// <summary>
        /// Application.Quit closes the player; Unity ignores it in the editor.
        /// </summary>
        void Quit()
        {
            // Time to go!
            Application.Quit();
        }

        void OnPlaneBought()
        {
            _planeBought = true;
        }

        void OnShowCharacterShop()
        {
            _showCharacterShop = true;
        }

        void OnShowSmokeShop()
        {
            _showSmokeShop = true;
        }

        void OnShowPaintJobShop()
        {
            _showPaintjobShop = true;
        }

        /// <summary>
        /// Unlocks achievements from the saved plane purchases: Plane004 alone unlocks the first
        /// id, and the count of unlocked Plane002 and Plane003 unlocks the other two. For example,
        /// with only Plane003 unlocked the count is 1 and only the second id unlocks; with both
        /// unlocked it is 2 and the second and third unlock.
        /// </summary>
        public static void UnlockAchievements()
        {
            var itemSet = PersistenceManager<Ixrito.Persistence.SyncData>.Data.Items;

            int boughtPlaneAchievementCount = 0;

            if (!itemSet.IsItemLocked("Plane002"))
            {
                ++boughtPlaneAchievementCount;
            }
            if (!itemSet.IsItemLocked("Plane003"))
            {
                ++boughtPlaneAchievementCount;
            }
            if (!itemSet.IsItemLocked("Plane004"))
            {
                PersistenceManager<Ixrito.Persistence.SyncData>.Data.UnlockedAchievements.UnLock(
                    "YOUR_ACHIEVEMENT_ID_1");
            }


            // Buy a plane
            if (boughtPlaneAchievementCount >= 1)
            {
                PersistenceManager<Ixrito.Persistence.SyncData>.Data.UnlockedAchievements.UnLock(
                    "YOUR_ACHIEVEMENT_ID_2");
            }

            // Buy all planes
            if (boughtPlaneAchievementCount >= 2)
            {
                PersistenceManager<Ixrito.Persistence.SyncData>.Data.UnlockedAchievements.UnLock(
                    "YOUR_ACHIEVEMENT_ID_3");
            }
        }

        /// <summary>
        /// Only marks the login as finished; AUTHENTICATING asks GPGInterface for the outcome.
        /// </summary>
        void OnAuthenticated(bool success)
        {
            _authenticationDone = true;
        }

        /// <summary>
        /// Records the sync outcome for the SYNCING case to act on during Update; no state changes
        /// here.
        /// </summary>
        void OnSyncDone(bool reset, bool save, bool cloudSaveIsFromNewerBuild)
        {
            _syncDone = true;
            _resetGame = reset;
            _save = save;
            _cloudSaveIsFromNewerBuild = cloudSaveIsFromNewerBuild;
        }

        void ScoreSyncDone()
        {
            _syncScoreDone = true;
        }

        /// <summary>
        /// Subscribed to the camera mover's OnArrived in LOADING.
        /// </summary>
        void OnCameraDone()
        {
            _cameraDone = true;
        }

        /// <summary>
        /// Switches state, first starting a camera move for the GOING_TO states and, for the hub,
        /// saving local and synced data. _cameraDone is cleared before GoToTarget, so an arrival
        /// left over from an earlier move cannot end the new wait, and an arrival raised during
        /// GoToTarget is not erased.
        /// </summary>
        void ChangeState(STATE newState)
        {
            // Certains états doivent régler la caméra
            if(newState == STATE.GOING_TO_LEVEL_SELECT)
            {
                _cameraDone = false;
                _cameraMover.SetTarget(Ixrito.Tools.Motion.CAMERA_POSITION.LEVEL);
                _cameraMover.GoToTarget();
            }
            else if(newState == STATE.GOING_TO_PAINTJOB_SHOP)
            {
                _cameraDone = false;
                _cameraMover.SetTarget(Ixrito.Tools.Motion.CAMERA_POSITION.PAINT_JOB);
                _cameraMover.GoToTarget();
                // Highlights the selected plane for the paint-job shop.
                _menuManager.HighlightSelectedPlane();
            }
            else if(newState == STATE.GOING_TO_HUB_MENU)
            {
                _cameraDone = false;
                _cameraMover.SetTarget(Ixrito.Tools.Motion.CAMERA_POSITION.HUB_MENU);
                _cameraMover.GoToTarget();
                // Each return to the hub resets the pedestals and saves, so changes made in shops,
                // sync or ads are written.
                _menuManager.ResetPedestals();

                // Ensure saved if needed
                if(LocalData.Dirty)
                {
                    // Si game manager n'a pas pris le relai
                    LocalData.Save();
                    LocalData.Dirty = false;
                }                
                
                PersistenceManager<Ixrito.Persistence.SyncData>.SaveIfDirty(true);
            }
            else if(newState == STATE.GOING_TO_CHARACTER_SHOP)
            {
                _cameraDone = false;

                // The camera spot depends on the current plane model; Plane001 and Plane004 share
                // one spot, and any other model keeps the previous target.
                if(PersistentData.PlaneModel.Equals("Plane001"))
                {
                    _cameraMover.SetTarget(Ixrito.Tools.Motion.CAMERA_POSITION.CHARACTER);
                }
                else if(PersistentData.PlaneModel.Equals("Plane002"))
                {
                    _cameraMover.SetTarget(Ixrito.Tools.Motion.CAMERA_POSITION.CHARACTER_PLANE_002);
                }
                else if(PersistentData.PlaneModel.Equals("Plane003"))  
                {
                    _cameraMover.SetTarget(Ixrito.Tools.Motion.CAMERA_POSITION.CHARACTER_PLANE_003);
                }
                else if(PersistentData.PlaneModel.Equals("Plane004"))  
                {
                    _cameraMover.SetTarget(Ixrito.Tools.Motion.CAMERA_POSITION.CHARACTER);
                }
                // Locks the selected plane before the camera starts moving.
                _menuManager.LockSelectedPlane();
                _cameraMover.GoToTarget();
            }
            else if(newState == STATE.GOING_TO_SMOKE_SHOP)
            {
                _cameraDone = false;
                _cameraMover.SetTarget(Ixrito.Tools.Motion.CAMERA_POSITION.TRACE);
                _cameraMover.GoToTarget();
            }

            // States without a camera move, such as SHOWING_START_MENU or the return states after
            // a sync, are set here directly.
            _state = newState;
        }
        #endregion

        /// <summary>
        /// The tutorial lets the player into the hub from step 2 on, and once it is completed.
        /// </summary>
        bool HubIsOpen()
        {
            // Steps 0 and 1 keep the player out of the hub, and a completed tutorial opens it at
            // any step. For example, at step 1 choosing a level in level select starts the game
            // directly.
            return _tutorial.IsCompleted() || _tutorial.Step >= 2;
        }

        /// <summary>
        /// Verifies if selected props and levels are binded to an item that is locked.
        /// 
        /// If they are locked, it means the save has been overwritten during a sync.
        /// In such situation, we need to reset to default values.
        /// </summary>
        /// <returns><c>false</c>, if the save was reset to default.</returns>
        bool VerifyLocalDataAndSelections()
        {
            /**
             * Blindages:
             * 
             * Le joueur de choisi pas un level/background/modèle dans la liste des items non achetés
             * 
             * Si on tombe dans ce cas, LocalData.SelectedPlaneModel, ... ne correspondra pas à un accessoire bloqué
             */

            bool refresh = true;

            // If the saved level, background or plane selection is locked in the save, the
            // selections no longer match it, so LocalData is reset to defaults and saved.
            if(
                PersistenceManager<Ixrito.Persistence.SyncData>.ItemIsLocked(
                    _levelManager.GetStoreItem(LocalData.SelectedLevel).Lock) ||
                PersistenceManager<Ixrito.Persistence.SyncData>.ItemIsLocked(
                    _backgroundStore.GetBackground(LocalData.SelectedBackground).Lock) ||
                _planeStore.IsLocked(LocalData.PlaneModel))
            {
                LocalData.SetToDefault();
                LocalData.Save();
                refresh = false;
            }

            // Seuls les plane paint jobs et outfits qui sont bloqué
            // nécessitent un reset
            var outfitsVerified = PersistenceManager<Ixrito.Persistence.SyncData>.Data.VerifyOutfits();
            // Both verifications run before the result is combined, so outfits and skins are each
            // checked even when the selection check already failed.
            var planeSkinVerified = PersistenceManager<Ixrito.Persistence.SyncData>.Data.VerifyPlaneSkins();

            // True only when no selection was reset and both verifications passed;
            // RETURNING_FROM_SYNC reloads the scene when this is false.
            return refresh && outfitsVerified && planeSkinVerified;
        }

        #region Event Handlers
        /// <summary>
        /// Stores the id along with the flag; SHOWING_FREE_FORM_MENU applies it as the new
        /// selection.
        /// </summary>
        private void BackgroundChangedHandler(int id) {
            _backgroundChanged = true;
            _backgroundID = id;
        }

        private void FreeFormSelectedHandler() {
            _showFreeFormMenu = true;
        }

        private void BackgroundSelectedHandler() {
            _backgroundSelected = true;
        }

        /// <summary>
        /// Carries no id; the purchase uses _backgroundID from the last change event.
        /// </summary>
        private void BuyBackgroundHandler() {
            _buyBackground = true;
        }

        private void ShowGoogleButtonsHandler()
        {
            _showGoogleButtons = true;
        }

        private void ShowAchievementsHandler()
        {
            _showAchievements = true;
        }

        private void ShowLeaderboardsHandler()
        {
            _showLeaderboards = true;
        }

        private void ShowQuestsHandler()
        {
            _showQuests = true;
        }

        private void StartButtonHandler()
        {
            _startGame = true;
        }

        private void YesHandler()
        {
            _yes = true;
        }

        private void NoHandler()
        {
            _no = true;
        }

        private void LanguageChangedHandler()
        {
            _languageSelected = true;
        }

        private void ShowLanguageHandler()
        {
            _showLanguageMenu = true;
        }

        private void BackHandler()
        {
            _back = true;
        }

        private void ShowOptionsHandler()
        {
            _showOptions = true;
        }

        private void LoginHandler()
        {
            _login = true;
        }

        /// <summary>
        /// The show result is ignored: a finished, skipped or failed interstitial ends SHOWING_AD
        /// alike.
        /// </summary>
        private void AdDone(UnityEngine.Advertisements.ShowResult result)
        {
            _adDone = true;
        }

        /// <summary>
        /// Raises the same flag as the Unity Ads callback, so either provider ends SHOWING_AD.
        /// </summary>
        private void AdmobAdDone()
        {
            _adDone = true;
        }

        /// <summary>
        /// Only a Finished result earns the reward; the flag is raised in every case so
        /// SHOWING_REWARDED_AD can leave.
        /// </summary>
        private void AddRewardCredits(UnityEngine.Advertisements.ShowResult result) {
            _addRewardCredits = true;
            _rewardEarned = result == UnityEngine.Advertisements.ShowResult.Finished;
        }

        /// <summary>
        /// Raised from the hub; SHOWING_HUB_MENU hides the hub panels before checking for a ready
        /// video.
        /// </summary>
        private void ShowRewardedAdHandler() {
            _showRewardedAd = true;
        }
        #endregion
    }
}
