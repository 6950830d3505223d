/*
 * Builds one ShopButton per smoke once a ready store has been set. Presses set flags, and
 * MenuShowingUpdate handles one per call, in the order back, item press, buy. A press previews the
 * smoke. If the smoke is locked, the buy button appears with its price; if not, the smoke becomes
 * the trail and OnSelected is raised. Buy takes the base class's last pressed button and unlocks
 * that smoke with blocks. On success it refreshes every button's price and lock, selects the
 * smoke, raises OnBought and saves the synced data.
 */
using System;
using UnityEngine;
using Ixrito.Persistence;
using Ixrito.UI.Menu;
using Touch = Ixrito.UI.Touch;

namespace SkyWriter
{
	/// <summary>
	/// The trail shop: one button per smoke of the store (ID = index), a preview of the pressed
	/// one; a locked smoke can be bought with blocks, an unlocked one becomes the player's trail.
	/// </summary>
	public class TrailMenu : MenuBase
	{
		[SerializeField] ShopButton _buttonPrefab;
		[SerializeField] MenuPage _page;
		[SerializeField] Touch _nextPage;
		[SerializeField] Touch _prevPage;
		[SerializeField] Touch _backButton;
		[SerializeField] Touch _buyButton;
		[SerializeField] BuyButton _buyButtonPrice;
		[SerializeField] GameObject _previewText;
		[SerializeField] TrailPreview _preview;

		public Action OnBack;
		public Action OnBought;
		public Action OnSelected;

		SmokeStore _store;
		bool _back;
		bool _buy;
		int _pressed = -1;

		/// <summary>
		/// Until a store is set, MenuInitializingUpdate keeps returning false.
		/// </summary>
		public void SetStore(SmokeStore store)
		{
			_store = store;
		}

		protected override bool MenuInitializingUpdate()
		{
			if (_store == null || !_store.IsReady())
			{
				return false;
			}

			_buttons = new Touch[_store.ObjectList.Count];
			for (int i = 0; i < _buttons.Length; i++)
			{
				ShopButton button = Instantiate(_buttonPrefab, Vector3.zero, Quaternion.identity);
				button.transform.parent = _ui.transform;
				_buttons[i] = button.Button;
				_buttons[i].ID = i;
				// The button icon is tinted with the smoke's colour.
				button.Icon.color = _store.ObjectList[i].Col;
				button.Lock = _store.ObjectList[i].Lock;
				button.UpdatePriceLock();
			}
			_page.Setup(_buttons, _nextPage, _prevPage);
			if (AlignCamera != null)
			{
				_preview.SetCamera(AlignCamera);
			}
			_backButton.OnUp += BackButtonHandler;
			_buyButton.OnUp += BuyButtonHandler;
			return true;
		}

		protected override void OnDestroy()
		{
			if (_backButton != null)
			{
				_backButton.OnUp -= BackButtonHandler;
			}
			if (_buyButton != null)
			{
				_buyButton.OnUp -= BuyButtonHandler;
			}
			base.OnDestroy();
		}

		protected override void ResetEvents()
		{
			base.ResetEvents();
			_back = _buy = false;
			_pressed = -1;
		}

		protected override void MenuShow(bool show)
		{
			if (show)
			{
				// Hides the buy button and preview text. If the stored trail is not in the store,
				// the preview and the page are left as they were.
				ShowBuyButton(null);
				Smoke smoke = _store.GetSmoke(PersistentData.Trail);
				if (smoke != null)
				{
					_preview.SetSmoke(smoke);
					_page.ShowPageContainingItem(_store.ObjectList.IndexOf(smoke));
				}
			}
		}

		protected override void MenuShowingUpdate()
		{
			// Here Escape always means back.
			if (_back || Input.GetKeyDown(KeyCode.Escape))
			{
				_back = false;
				ShowBuyButton(null);
				if (OnBack != null)
				{
					OnBack();
				}
			}
			else if (_pressed >= 0)
			{
				// The smoke is read before the index is cleared.
				Smoke smoke = _store.ObjectList[_pressed];
				_pressed = -1;
				_preview.SetSmoke(smoke);
				if (PersistenceManager<SyncData>.ItemIsLocked(smoke.Lock))
				{
					ShowBuyButton(smoke.Lock);
				}
				else
				{
					ShowBuyButton(null);
					Select(smoke, OnSelected);
				}
			}
			else if (_buy)
			{
				_buy = false;
				// Buy acts on the base class's last pressed button ID. An ID outside the store
				// list is ignored.
				if (_lastPressedButtonID >= 0 && _lastPressedButtonID < _store.ObjectList.Count)
				{
					Smoke smoke = _store.ObjectList[_lastPressedButtonID];
					// If unlocking fails, nothing changes and the buy button stays shown.
					if (PersistenceManager<SyncData>.UnlockItemWithBlocks(smoke.Lock))
					{
						ShowBuyButton(null);
						for (int i = 0; i < _buttons.Length; i++)
						{
							// Prices and locks of all buttons are refreshed, since a purchase
							// changes the blocks left.
							_buttons[i].GetComponent<ShopButton>().UpdatePriceLock();
						}
						Select(smoke, OnBought);
						PersistenceManager<SyncData>.SaveIfDirty(true);
					}
				}
			}
		}

		void Select(Smoke smoke, Action done)
		{
			// The trail is stored as the lock ID, which is the key GetSmoke is given in MenuShow
			// and MenuBar.
			PersistentData.Trail = smoke.Lock.ID;
			if (done != null)
			{
				done();
			}
		}

		void ShowBuyButton(ItemLock itemLock)
		{
			if (itemLock != null)
			{
				_buyButtonPrice.UpdatePrice(itemLock);
			}
			// The preview text and the buy button are shown together, only for a locked smoke.
			_previewText.SetActive(itemLock != null);
			_buyButton.gameObject.SetActive(itemLock != null);
		}

		protected override void OnButtonUp(int id)
		{
			base.OnButtonUp(id);
			// Every press is recorded, locked or not, unlike in LevelSelect.
			_pressed = id;
		}

		void BackButtonHandler(int id)
		{
			_back = true;
		}

		void BuyButtonHandler(int id)
		{
			_buy = true;
		}
	}
}
