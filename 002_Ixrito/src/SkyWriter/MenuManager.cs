/*
 * Hub for the front-end menus: it wires each child menu's events to its own public Action fields,
 * which an outside controller assigns, and it shows or hides menus by MENU value. Go only sets a
 * flag; the next Update runs Initialize once, which loads the language, options and trail menus
 * from Resources and subscribes to every menu that is present. Loading then waits until the plane
 * and level menus report ready, after which IsReady returns true. ShowMenu also moves the plane
 * display and the hangar door when the character or paint job menus change.
 */
using System;
using UnityEngine;
using SkyWriter;
using Ixrito.UI;
using UnityEngine.Advertisements;

namespace SkyWriter
{
	public class MenuManager : MonoBehaviour
	{
		/// <summary>
		/// Outgoing callbacks that the handlers below re-raise; most handlers check for null before
		/// raising.
		/// </summary>
		public Action OnBack;
		public Action OnYes;
		public Action OnNo;
		public Action OnStart;
		public Action OnLanguageChanged;
		public Action OnLanguage;
		public Action OnLogin;
		public Action OnSelectLevel;
		public Action OnSelectNext;
		public Action OnSelectPrev;
		public Action OnShowOptions;
		public Action OnGoogleButtons;
		public Action OnShowAchievements;
		public Action OnShowLeaderboards;
		public Action OnShowQuests;
		public Action OnPlaneBought;
        public Action OnSelectSkin;
        public Action OnSelectTrail;
        public Action OnCharacterShop;
		public Action OnLevelSelected;
		public Action OnFreeFormSelected;
        public Action OnBuyBackground;
        public Action OnSelectBackground;
        public Action OnShowLevelSelect;
        public Action<int> OnBackgroundChanged;
        public Action OnShowRewardedAd;

		/// <summary>
		/// Selects which menu ShowMenu acts on, and each value has its own case there.
		/// </summary>
		public enum MENU
		{
            BAR,
			START_MENU,
			EXIT_CONFIRM,
			LANGUAGE,
			OPTIONS_MENU,
			SELECT_PLANE,
            CHARACTER_MENU,
            TRAIL_MENU,
            PAINTJOB_MENU,
            LEVEL_SELECTION,
            FREE_FORM_MENU
		}

        /// <summary>
        /// Startup phases: LIMBO until Go, LOADING_MENUS until the plane and level menus are ready,
        /// then IDLE from then on.
        /// </summary>
        private enum STATE
        {
            LIMBO,
            LOADING_MENUS,
            IDLE
        }

        private STATE _state = STATE.LIMBO;
        /// <summary>
        /// Set by Go and consumed by Update, so initialization runs once, on the main loop, at the
        /// next Update.
        /// </summary>
        private bool _go = false;

		[SerializeField]
		private GameObject _titleBar; 

		[SerializeField]
		private Transform _menuRoot;

		[SerializeField]
		private Camera _uiCamera;

		[SerializeField]
		private StartMenu _startMenu;

		[SerializeField]
		private MenuBar _menuBar;

		[SerializeField]
		private ExitConfirmMenu _exitConfirmMenu;

		[SerializeField]
		private SelectPlane _selectPlaneMenu;

        [SerializeField]
        private CharacterMenu _characterMenu;

        [SerializeField]
        private SelectSkinMenu _skinSelectUI;

		[SerializeField]
		private LevelSelect _levelSelect;

        [SerializeField]
        private SmokeStore _smokeStore;

		[SerializeField]
		private FreeFormMenu _freeFormMenu;

		/// <summary>
		/// Created in Initialize from Resources, as are _languageMenu and _trailSelectUI, so each
		/// is null until then, and ShowMenu skips it while it is null.
		/// </summary>
		private OptionsMenu _optionsMenu;

		private LanguageMenu _languageMenu;

        /// <summary>
        /// Releasing it requests a rewarded ad through OnShowRewardedAd, and ShowMoneyButton hides
        /// it when no ad is ready.
        /// </summary>
        [SerializeField]
        private Ixrito.UI.Touch _testMoneyButton;

		[SerializeField]
		private GameObject _moneyLabel;

		[SerializeField]
		private GameObject _syncingIndicator;

		[SerializeField]
		private HangarDoor _hangarDoor;

        private TrailMenu _trailSelectUI;

		private void Update()
		{
			switch (_state)
			{
				// Clearing _go and leaving LIMBO keep this branch from running Initialize a second
				// time.
				case STATE.LIMBO:
					if (_go)
					{
						_go = false;
						Initialize();
                        _state = STATE.LOADING_MENUS;
					}
					break;

                case STATE.LOADING_MENUS:
                    // Assumes both serialized menus exist; only these two gate readiness, while
                    // the other menus are started but not awaited.
                    if (_selectPlaneMenu.IsReady() && _levelSelect.IsReady())
                    {
                        _state = STATE.IDLE;
                    }
                    break;

				case STATE.IDLE:
					
					break;
			}
		}

		private void Initialize()
		{
            // Loaded menus are parented under _menuRoot and aligned to the UI camera, whereas
            // serialized menus only get event wiring and Go.
            _languageMenu        = GameObject.Instantiate(Resources.Load <LanguageMenu>("Menus/LanguageMenu"));

            if (_languageMenu != null)
            {
                _languageMenu.transform.parent = _menuRoot;
                _languageMenu.AlignCamera      = _uiCamera;
                // Selecting a language raises OnLanguageChanged, which is separate from
                // OnLanguage, the callback the LANGUAGE button raises.
                _languageMenu.OnLanguageSelected += LanguageChangedHandler;
                _languageMenu.OnBack             += BackButtonHandler;
                _languageMenu.Go();
            }

            _optionsMenu         = GameObject.Instantiate(Resources.Load<OptionsMenu>("Menus/OptionsMenu"));

            if (_optionsMenu != null)
            {
                _optionsMenu.transform.parent  = _menuRoot;
                _optionsMenu.AlignCamera       = _uiCamera;
                // Options buttons go through the shared button switch, so their BACK raises OnBack
                // just as any other menu's does.
                _optionsMenu.OnMenuButtonUp   += OnMenuButtonUpHandler;
                _optionsMenu.Go();
            }

            _trailSelectUI =  GameObject.Instantiate(Resources.Load<TrailMenu>("Menus/TrailMenu"));

            if (_trailSelectUI != null)
            {
                _trailSelectUI.transform.parent = _menuRoot;
                _trailSelectUI.AlignCamera      = _uiCamera;
                // The store is handed over before Go, so the trail menu has it when it starts.
                _trailSelectUI.SetStore(_smokeStore);
                _trailSelectUI.OnBack          += BackButtonHandler;
                _trailSelectUI.Go();
            }
                
			if (_exitConfirmMenu != null)
			{
				_exitConfirmMenu.OnMenuButtonUp += OnMenuButtonUpHandler;
				_exitConfirmMenu.Go();
			}

			if (_startMenu != null)
			{
				_startMenu.OnMenuButtonUp += OnMenuButtonUpHandler;
				_startMenu.Go();
			}

			if (_menuBar != null)
			{
                _menuBar.OnMenuButtonUp += OnMenuButtonUpHandler;
				_menuBar.Go();
			}
                    
            if (_selectPlaneMenu != null)
            {
                // A plane selection triggers the bar's paint job refresh through
                // PlaneSelectedHandler.
                _selectPlaneMenu.OnPlaneBought   += PlaneBoughtHandler;
                _selectPlaneMenu.OnPlaneSelected += PlaneSelectedHandler;
                _selectPlaneMenu.Go();
            }

            if (_characterMenu != null)
            {
                _characterMenu.OnBack += BackButtonHandler;
                _characterMenu.Go();
            }

            if (_skinSelectUI != null)
            {
                _skinSelectUI.OnBack += BackButtonHandler;
                _skinSelectUI.Go();
            }

			if (_levelSelect != null)
			{
				_levelSelect.OnSelected          += LevelSelectedHandler;
				_levelSelect.OnFreeFormSelected  += FreeFormSelectedHandler;
				_levelSelect.OnBack              += BackButtonHandler;
				_levelSelect.Go();
			}

			if (_freeFormMenu != null)
			{
				// Free form events map onto the buy, select, background change and level select
				// callbacks, and its OnMenuButtonUp id is passed on as a background id.
				_freeFormMenu.OnBuy         += BuyBackgroundHandler;
				_freeFormMenu.OnSelect      += SelectBackgroundHandler;
				_freeFormMenu.OnMenuButtonUp    += BackgroundChangedHandler;
				_freeFormMenu.OnSelectLevels    += ShowLevelSelectHandler;
				_freeFormMenu.Go();
			}

            // Only an event subscription: this button is a Touch, not a menu, so it gets no Go
            // call.
            if (_testMoneyButton != null)
            {
                _testMoneyButton.OnUp += OnTestCredits;
            }
            
		}

		private void OnMenuButtonUpHandler(int buttonID)
		{
		    // Maps a shared button id to its callback, and ids without a case are ignored.
		    // FREE_FORM raises the same OnFreeFormSelected as the level menu's free form event.
		    switch((Menu.BUTTONS)buttonID)
		    {
		    	case Menu.BUTTONS.YES:
		    		if (OnYes != null) OnYes();
		    		break;
		    	case Menu.BUTTONS.NO:
		    		if (OnNo != null) OnNo();
		    		break;
		    	case Menu.BUTTONS.START:
		    		if (OnStart != null) OnStart();
		    		break;
		        case Menu.BUTTONS.BACK:
		        	if (OnBack != null) OnBack();
		            break;
			    case Menu.BUTTONS.LANGUAGE:
			    	if (OnLanguage != null) OnLanguage();
			    	break;
			    case Menu.BUTTONS.GOOGLE_SIGN_IN:
			    	if (OnLogin != null) OnLogin();
			    	break;
                case Menu.BUTTONS.SELECT_SKIN: 
                    if (OnSelectSkin != null) OnSelectSkin();
                    break;
                case Menu.BUTTONS.SELECT_TRAIL:
                    if (OnSelectTrail != null) OnSelectTrail();
                    break;
			    case Menu.BUTTONS.SELECT_LEVEL:
			    	if (OnSelectLevel != null) OnSelectLevel();
			    	break;
			    case Menu.BUTTONS.OPTIONS:
			    	if (OnShowOptions != null) OnShowOptions();
			    	break;
                case Menu.BUTTONS.CHARACTER_SHOP:
                    if (OnCharacterShop != null) OnCharacterShop();
                    break;
			    case Menu.BUTTONS.SHOW_GOOGLE_BUTTONS:
			    	if (OnGoogleButtons != null) OnGoogleButtons();
			    	break;
			    case Menu.BUTTONS.SHOW_ACHIEVEMENTS:
			    	if (OnShowAchievements != null) OnShowAchievements();
			    	break; 
			    case Menu.BUTTONS.SHOW_LEADERBOARDS:
			    	if (OnShowLeaderboards != null) OnShowLeaderboards();
			    	break; 
			    case Menu.BUTTONS.SHOW_QUESTS:
			    	if (OnShowQuests != null) OnShowQuests();
			    	break; 
			    case Menu.BUTTONS.FREE_FORM:
			    	if (OnFreeFormSelected != null) OnFreeFormSelected();
			    	break; 
		    }
		}

		private void LanguageChangedHandler()
		{
			if (OnLanguageChanged != null) OnLanguageChanged();
		}

		private void BackButtonHandler()
		{
			if (OnBack != null) OnBack();
		}

		private void PlaneBoughtHandler()
		{
            if (OnPlaneBought != null) OnPlaneBought();
		}

		/// <summary>
		/// The locked flag is ignored, so any selection refreshes the bar's paint job display.
		/// </summary>
		private void PlaneSelectedHandler(bool locked)
		{
            _menuBar.UpdateSelectedPaintjob();
		}

		private void LevelSelectedHandler(int id)
		{
			if (OnLevelSelected != null) OnLevelSelected();
		}

		private void FreeFormSelectedHandler()
		{
			if (OnFreeFormSelected != null) OnFreeFormSelected();
		}

        /// <summary>
        /// The button id is unused, so any release asks for a rewarded ad.
        /// </summary>
        private void OnTestCredits(int id)
        {
            if (OnShowRewardedAd != null) OnShowRewardedAd();
        }

        private void BuyBackgroundHandler()
        {
            OnBuyBackground();
        }

        private void SelectBackgroundHandler()
        {
            OnSelectBackground();
        }

        /// <summary>
        /// The free form menu's level select request raises the same OnSelectLevel as the
        /// SELECT_LEVEL button.
        /// </summary>
        private void ShowLevelSelectHandler()
        {
            OnSelectLevel();
        }

        /// <summary>
        /// The int from the free form menu's button event is forwarded unchanged as the background
        /// index.
        /// </summary>
        private void BackgroundChangedHandler(int id)
        {
            OnBackgroundChanged(id);
        }

        public void BuyBackground(int id)
        {
            _freeFormMenu.Buy(id);
        }

        public void SetSelectedBackground(int id)
        {
            _freeFormMenu.SelectBackground(id);
        }

		public void ShowMoneyLabel(bool show)
		{
			// Tolerates an unassigned label, whereas ShowSyncingIndicator needs its object
			// assigned.
			if (_moneyLabel != null)
			{
				_moneyLabel.SetActive(show);
			}
		}

		public void ShowSyncingIndicator(bool show)
		{
			_syncingIndicator.SetActive(show);
		} 

        /// <summary>
        /// Stops and resets the pedestal rotations, then highlights with true;
        /// HighlightSelectedPlane instead passes false, hides the other planes and moves to target
        /// 1.
        /// </summary>
        public void LockSelectedPlane()
        {
            _selectPlaneMenu.StopAndResetRotations();
            _selectPlaneMenu.HighlightSelectedPlane(true);
        }

        public void HighlightSelectedPlane()
        {
            _selectPlaneMenu.HighlightSelectedPlane(false);
            _selectPlaneMenu.HideUnselectedPlanes(true);
            // The paint job menu's hide path undoes this by moving back to target 0 and showing
            // the other planes again.
            _selectPlaneMenu.MoveToTarget(1);
		}
               
        /// <summary>
        /// The bar and the level menu share the same tutorial object.
        /// </summary>
        public void SetTutorial(Tutorial tutorial)
        {
            _menuBar.SetTutorial(tutorial);
            _levelSelect.SetTutorial(tutorial);
        }

		public void ShowMoneyButton(bool show)
		{
            // A show request becomes a hide when Unity Ads has no "rewardedVideo" placement ready,
            // while hide requests pass through unchanged.
            if (show && !Advertisement.IsReady("rewardedVideo"))
            {
                show = false;
            }
            
	        _testMoneyButton.gameObject.SetActive(show);
		}

		public void ShowTitleBar(bool show)
		{
			if (_titleBar != null)
			{
				_titleBar.SetActive(show);
			}
		}

        public void UpdateMenuBar()
        {
            _menuBar.UpdateSelectedTrail();
            _menuBar.UpdateSelectedOutfit();
            _menuBar.UpdateSelectedPaintjob();
		    _menuBar.UpdateSelectedBackground();
		    _menuBar.UpdateSelectedLevel();                    
        }

		/// <summary>
		/// Only raises the flag: menus are created on the next Update while in LIMBO, and IsReady
		/// stays false until loading finishes.
		/// </summary>
		public void Go()
		{
			_go = true;
		}

        /// <summary>
        /// Dispatches a show or hide to one menu and skips menus that are absent. showBackButton
        /// affects only the language menu, where it picks the DEFAULT or NO_BACK_BUTTON view.
        /// </summary>
        public void ShowMenu(MENU menu, bool show, bool showBackButton = true)
        {
            switch (menu)
            {
                case MENU.LANGUAGE:
                    if (_languageMenu != null)
                    {
                        _languageMenu.Show(show, showBackButton ? LanguageMenu.VIEW.DEFAULT : LanguageMenu.VIEW.NO_BACK_BUTTON);
                    }
                    break;
                
                case MENU.START_MENU:
                    if (_startMenu != null)
                    {
                       _startMenu.Show(show);
                    }
                    break;

                case MENU.EXIT_CONFIRM:
                if (_exitConfirmMenu != null)
                {
                  _exitConfirmMenu.Show(show);
                }
                break;

                case MENU.OPTIONS_MENU:
                if (_optionsMenu != null)
                {
                    _optionsMenu.Show(show);
                }
                break;

                case MENU.SELECT_PLANE:
                    if (_selectPlaneMenu != null)
                    {
                        _selectPlaneMenu.Show(show);
                    }
                    break;

                case MENU.BAR:
                    if (_menuBar != null)
                    {
                        _menuBar.Show(show);
                    }

                    break;

                case MENU.CHARACTER_MENU:
                    if (_characterMenu != null)
                    {
                        // Hiding the character menu resumes the plane rotations before the menu
                        // itself is hidden.
                        if (!show)
                        {  
                            _selectPlaneMenu.ResumeRotations();
                        }

                        _characterMenu.Show(show);
                    }
                    break;

                case MENU.TRAIL_MENU:
                    if (_trailSelectUI != null)
                    {
                        _trailSelectUI.Show(show);
                    }
                    break;

                case MENU.PAINTJOB_MENU:
                    if (_skinSelectUI != null)
                    {
                        _skinSelectUI.Show(show);

                        // Showing the paint job menu opens the hangar door. Hiding it closes the
                        // door and restores the plane display: skins reset, rotation resumes, the
                        // display moves back to target 0, and the other planes show again.
                        if (show)
                        {
                            if (_hangarDoor != null)
                            {
                                     _hangarDoor.OpenDoor();
                            }
        
                        }
                        else
                        {
                            if (_hangarDoor != null)
                            {
                                _hangarDoor.CloseDoor();
                            }
                           
                            _selectPlaneMenu.ResetSkins();
                            _selectPlaneMenu.ResumeRotations();
                            _selectPlaneMenu.MoveToTarget(0);
                            _selectPlaneMenu.HideUnselectedPlanes(false);     
                        }
                    }

                    break;

				case MENU.LEVEL_SELECTION:
					if (_levelSelect != null)
					{
						_levelSelect.Show(show, true);
					}

					break;

				case MENU.FREE_FORM_MENU:
					if (_freeFormMenu != null)
					{
						_freeFormMenu.Show(show);
					}

					break;

            }
        }

        /// <summary>
        /// True once both the plane and level menus have reported ready after Go.
        /// </summary>
        public bool IsReady()
        {
            return _state == STATE.IDLE;
        }
  
        public void ResetPedestals()
        {
            _selectPlaneMenu.ResetPedestals();
        }

	}
}
