/*
 * Runs the splash screen as a per-frame state machine. Once Go is called, it loads the local save,
 * hooks up GPGInterface and the login and skip buttons, then waits out a hold time. After that it
 * authenticates automatically, or on a login press, or goes straight to loading when skip is
 * pressed. A successful authentication syncs the save game, saves locally if the sync asks for it,
 * then syncs scores before loading the next scene. Callbacks only set flags, and Update reads and
 * clears them, so each transition happens on a later frame than its event.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Ixrito.GPG;
using Ixrito.Persistence;
using Ixrito.UI;
using Ixrito.ResourceManagement;
using Ixrito.Language;

namespace Ixrito
{
	public class SplashManager : MonoBehaviour
	{
		private enum STATE {			
			LIMBO,
			LOADING_SAVED_DATA,
			STARTING_AUTHENTICATION,
			AUTHENTICATING,
			HOLDING,
			INITIALIZING_LOAD,
			LOADING,			
			SYNCING_SAVEGAME,
			SYNCING_SCORES_ACHIEVEMENTS,
			IDLE
		}

		private bool _noLogin;

		private STATE	_state;	
		/// <summary>
		/// Seconds spent in HOLDING; if saved data finishes loading at 0.4 s of scene time, HOLDING
		/// ends at 1.4 s.
		/// </summary>
		private float	_holdTime = 1.0f;
		private float	_timeToGo;

		[SerializeField] private MultiLanguageText	_loadingText;

		[SerializeField] private UI.Touch	_skipButton;
		[SerializeField] private UI.Touch	_loginButton;

		[SerializeField]
		private string	_levelToLoad = "main_menu";

		private bool _go;
		private bool _authenticationDone;
		private bool _login;
		private bool _skip;
		/// <summary>
		/// Starts true, but it is set to false before each sync starts, so a stale value cannot end
		/// SYNCING_SAVEGAME early.
		/// </summary>
		private bool _syncDone = true;
		private bool _syncScoresDone;
		private bool _save;


		[SerializeField] private GPGSyncData			_sync;
		[SerializeField] private GPGScoreReporter		_syncScore;


		/// <summary>
		/// Only LIMBO reads this flag, so the splash does nothing until this is called.
		/// </summary>
		public void Go()
		{
			_go = true;
		}

		private void Start()
		{
			Application.targetFrameRate = 60;
		}

		private void Update()
		{
			switch (_state)
			{
				case STATE.LIMBO:
					if (_go)
					{
						_go = false;
						_state = STATE.LOADING_SAVED_DATA;

					}
					break;
				// Any exception while loading is treated as a corrupt save and replaced by a fresh
				// default save written to disk.
				case STATE.LOADING_SAVED_DATA:
					try
					{
						PersistenceManager<SyncData>.Load();
						// A save from a newer build signs out and starts from a default save.
						if (PersistenceManager<SyncData>.Data.SaveFileNewerLogoutAndReset)
						{
							GPGInterface.LogOut();
							PersistenceManager<SyncData>.Data.SetToDefault("none");
							PersistenceManager<SyncData>.Save();
						}
					}
					catch(System.Exception e)
					{
						Analytics.CustomEvent("Save.File.Corrupt");
						Debug.Log("ZERO_FLAG - Save file corrupt: "+e);
						PersistenceManager<SyncData>.Data = new SyncData();
						PersistenceManager<SyncData>.Data.SetToDefault("none");
						PersistenceManager<SyncData>.Save();
					}
					// Subscribed here and removed in INITIALIZING_LOAD, so the handler lives for
					// the whole splash.
					GPGInterface.Initialize();
					GPGInterface.OnAuthenticated += Authenticated;

					if (_loginButton != null)
					{
						_loginButton.OnUp += OnLogin;
					}
					if (_skipButton != null)
					{
						_skipButton.OnUp += OnSkip;
					}

					_timeToGo = Time.timeSinceLevelLoad + _holdTime;
					_state = STATE.HOLDING;
					break;
				case STATE.HOLDING:
					if (Time.timeSinceLevelLoad >= _timeToGo)
					{
						if (_noLogin)
						{
							SetLoadingText(Texts.TEXTS.LOADING);
							_state = STATE.INITIALIZING_LOAD;
						}
						else
						{
							//If autologin is enabled, then start authenticating
							if (GPGInterface.AutoLogin)
							{
								SetLoadingText(Texts.TEXTS.SYNCING);
								_state = STATE.STARTING_AUTHENTICATION;
							}
							else
							{
								ShowLoginButtons(true);
								_state = STATE.IDLE;
							}
						}
					}
					break;
				case STATE.IDLE:
					if (_login)
					{
						_login = false;
						ShowLoginButtons(false);
						SetLoadingText(Texts.TEXTS.SYNCING);
						_state = STATE.STARTING_AUTHENTICATION;
					}
					else if (_skip)
					{
						_skip = false;
						ShowLoginButtons(false);
						SetLoadingText(Texts.TEXTS.LOADING);
						_state = STATE.INITIALIZING_LOAD;
					}
					break;
				// Lasts one frame: it starts the login and leaves AUTHENTICATING to wait for the
				// Authenticated callback.
				case STATE.STARTING_AUTHENTICATION:
					GPGInterface.Login();
					_state = STATE.AUTHENTICATING;
					break;
				case STATE.AUTHENTICATING:
					if (_authenticationDone)
					{
						_authenticationDone = false;
						// A failed login or an unassigned sync component skips all syncing and
						// goes straight to loading.
						if ((GPGInterface.IsAuthenticated()) && (_sync!=null))
						{
							_save = false;
							_syncDone = false;
							// The handler is added just before the sync starts and removed once
							// its flag is seen, so it never stacks.
							_sync.OnSyncDone += OnSyncDone;
							_sync.Sync(PersistenceManager<SyncData>.Data);
							_state = STATE.SYNCING_SAVEGAME;
						}
						else
						{
							SetLoadingText(Texts.TEXTS.LOADING);
							_state = STATE.INITIALIZING_LOAD;
						}

					}
					break;
				case STATE.SYNCING_SAVEGAME:
					if (_syncDone)
					{
						_syncDone = false;
						_sync.OnSyncDone -= OnSyncDone;
						// Set from the callback's save argument; the reset and newer-build
						// arguments are ignored.
						if (_save)
						{
							_save = false;
							PersistenceManager<SyncData>.Save();
						}
						if (_syncScore!=null)
						{
							_syncScoresDone = false;
							_syncScore.OnSynced += OnSyncScoresDone;
							_syncScore.Sync();
							_state = STATE.SYNCING_SCORES_ACHIEVEMENTS;
						}
						else
						{
							SetLoadingText(Texts.TEXTS.LOADING);
							_state = STATE.INITIALIZING_LOAD;
						}
					}
					break;
				case STATE.SYNCING_SCORES_ACHIEVEMENTS:
					if (_syncScoresDone)
					{
						_syncScoresDone = false;
						_syncScore.OnSynced -= OnSyncScoresDone;
						PersistenceManager<SyncData>.SaveIfDirty(true);
						SetLoadingText(Texts.TEXTS.LOADING);
						_state = STATE.INITIALIZING_LOAD;
					}
					break;
				// No case handles LOADING, so the scene load is requested once and the machine
				// stops.
				case STATE.INITIALIZING_LOAD:
					GPGInterface.OnAuthenticated -= Authenticated;
					SceneManager.LoadScene(_levelToLoad);
					_state = STATE.LOADING;
					break;
			}
		}

		private void Authenticated(bool success)
		{
			_authenticationDone = true;
			Debug.Log("ZERO_FLAG auth:"+success);
		}

		private void OnSyncScoresDone()
		{
			_syncScoresDone = true;
		}

		private void OnSyncDone(bool reset, bool save, bool cloudSaveIsFromNewerBuild)
		{
			_syncDone = true;
			_save = save;
		}

		/// <summary>
		/// The button index is ignored; the press only raises a flag that IDLE consumes.
		/// </summary>
		private void OnLogin(int button)
		{
			_login = true;
		}

		private void OnSkip(int button)
		{
			_skip = true;
		}

		private void ShowLoginButtons(bool show)
		{
			if (_loginButton!=null)
			{
				_loginButton.gameObject.SetActive(show);
			}
			if (_skipButton!=null)
			{
				_skipButton.gameObject.SetActive(show);
			}
		}

		private void SetLoadingText(Texts.TEXTS text)
		{
			if (_loadingText != null)
			{
				_loadingText.SetText(text);
			}
		}
	}
}
