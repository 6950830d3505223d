/*
 * Builds one level button per LevelManager level once LevelManager is ready. Each time the menu is
 * shown, it refreshes the lock signs and opens the page holding the stored level. Presses only set
 * the _back, _freeForm or _selected flags. MenuShowingUpdate handles at most one flag per call, in
 * the order back, free form, level, and raises the matching callback. Choosing a level stores it
 * and its successor through PersistentData, and fills SessionData's settings, store item and trace
 * mode before OnSelected is raised.
 */
using System;
using UnityEngine;
using Ixrito.Persistence;
using Ixrito.UI.Menu;
using Touch = Ixrito.UI.Touch;

namespace SkyWriter
{
	/// <summary>
	/// Pages of LevelManager's levels, one button per level with the level's button ID; only
	/// unlocked levels can be chosen. Free form is offered once the tutorial reaches its step.
	/// </summary>
	public class LevelSelect : MenuBase
	{
		/// <summary>
		/// Tutorial step from which the free-form button is shown. For example, Step 6 hides the
		/// button and Step 7 shows it; with no tutorial set, the button always shows.
		/// </summary>
		const int FREE_FORM_STEP = 7;

		[SerializeField] LevelManager _levelManager;
		[SerializeField] LevelSelectMenuItem _itemPrefab;
		[SerializeField] MenuPage _page;
		[SerializeField] Touch _nextPage;
		[SerializeField] Touch _prevPage;
		[SerializeField] Touch _backButton;
		[SerializeField] Touch _freeFormButton;

		public Action<int> OnSelected;
		public Action OnFreeFormSelected;
		public Action OnBack;

		LevelSelectMenuItem[] _items;
		Tutorial _tutorial;
		bool _showBackButton = true;
		bool _back;
		bool _freeForm;
		int _selected = -1;

		public void SetTutorial(Tutorial tutorial)
		{
			_tutorial = tutorial;
		}

		public void Show(bool show, bool showBackButton)
		{
			_showBackButton = showBackButton;
			Show(show);
		}

		/// <summary>
		/// Returns false while LevelManager is not ready. Returns true once the items, buttons and
		/// handlers are in place.
		/// </summary>
		protected override bool MenuInitializingUpdate()
		{
			if (!_levelManager.IsReady())
			{
				return false;
			}

			// Button i gets ID i, and MenuShowingUpdate uses that ID as the level index in
			// LevelManager.
			_items = new LevelSelectMenuItem[_levelManager.TotalLevels()];
			_buttons = new Touch[_items.Length];
			for (int i = 0; i < _items.Length; i++)
			{
				_items[i] = Instantiate(_itemPrefab, Vector3.zero, Quaternion.identity);
				_items[i].transform.parent = _ui.transform;
				_buttons[i] = _items[i].Button;
				_buttons[i].ID = i;
				// An item whose level has no bitmap keeps the prefab's image.
				LevelBitmap bitmap = LevelManager.GetBitmap(_levelManager.GetLevelID(i));
				if (bitmap != null)
				{
					_items[i].SetImage(bitmap, AlignCamera);
				}
			}
			_page.Setup(_buttons, _nextPage, _prevPage);

			// These handlers are removed again in OnDestroy, which checks for null in case the
			// buttons are already destroyed.
			_backButton.OnUp += BackButtonHandler;
			_freeFormButton.OnUp += FreeFormButtonHandler;
			return true;
		}

		protected override void OnDestroy()
		{
			if (_backButton != null)
			{
				_backButton.OnUp -= BackButtonHandler;
			}
			if (_freeFormButton != null)
			{
				_freeFormButton.OnUp -= FreeFormButtonHandler;
			}
			base.OnDestroy();
		}

		protected override void ResetEvents()
		{
			base.ResetEvents();
			_back = _freeForm = false;
			// -1 means no level is chosen, so MenuShowingUpdate's `_selected >= 0` test fails.
			_selected = -1;
		}

		protected override void MenuShow(bool show)
		{
			if (show)
			{
				for (int i = 0; i < _items.Length; i++)
				{
					_items[i].SetLocked(_levelManager.Locked(i));
				}
				// Maps the stored level ID to its button index, so the page shown holds the level
				// last played.
				_page.ShowPageContainingItem(_levelManager.GetLevelButtonID(LocalData.SelectedLevel));
				_backButton.gameObject.SetActive(_showBackButton);
				_freeFormButton.gameObject.SetActive(_tutorial == null || _tutorial.Step >= FREE_FORM_STEP);
			}
		}

		protected override void MenuShowingUpdate()
		{
			// Escape counts as back only when the back button is shown. Flags not handled in this
			// call stay set for later calls.
			if (_back || (_showBackButton && Input.GetKeyDown(KeyCode.Escape)))
			{
				_back = false;
				if (OnBack != null)
				{
					OnBack();
				}
			}
			else if (_freeForm)
			{
				_freeForm = false;
				if (OnFreeFormSelected != null)
				{
					OnFreeFormSelected();
				}
			}
			else if (_selected >= 0)
			{
				// The flag is copied and cleared before the callbacks run, so one press starts
				// only one selection.
				int buttonID = _selected;
				_selected = -1;
				string levelID = _levelManager.GetLevelID(buttonID);
				PersistentData.SetSelectedLevel(levelID, _levelManager.GetNextLevelID(levelID));
				SessionData.Settings = _levelManager.GetSettings(levelID);
				SessionData.LevelItem = _levelManager.GetStoreItem(levelID);
				SessionData.GameMode = GameRoot.GAME_MODE.TRACE;
				if (OnSelected != null)
				{
					OnSelected(buttonID);
				}
			}
		}

		protected override void OnButtonUp(int id)
		{
			base.OnButtonUp(id);
			// A locked level's button still runs the base handling, but it never sets _selected.
			if (!_levelManager.Locked(id))
			{
				_selected = id;
			}
		}

		void BackButtonHandler(int id)
		{
			_back = true;
		}

		void FreeFormButtonHandler(int id)
		{
			_freeForm = true;
		}
	}
}
