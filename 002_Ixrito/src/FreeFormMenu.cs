/*
 * Runs a shop menu for backgrounds, with one shop button per background-store entry, a preview of
 * the current background, and buy and select buttons that replace each other. The initializing
 * update waits for the store, builds buttons whose IDs equal store indexes, and passes them to the
 * page control without paging buttons. Buy, select and select-levels taps are only forwarded
 * through the public actions, so the owner decides when to call Buy, SelectBackground or
 * ShowBuyButton. Money changes and showing the menu set a flag that refreshes prices on the next
 * showing update.
 */
using UnityEngine;

using Ixrito.UI;
using Ixrito.UI.Menu;
using Touch = Ixrito.UI.Touch;
using Ixrito.Core;
using Ixrito.Persistence;
using UnityEngine.Analytics;

public class FreeFormMenu : MenuBase {
  [SerializeField]
  BackgroundStore _store;

	[SerializeField]
	ShopButton _buttonPrefab;

	[SerializeField]
	MenuPage _page;

	[SerializeField]
	Touch _buyButton;

  [SerializeField]
	Touch _selectButton;

  [SerializeField]
	BuyButton _priceButton;

  [SerializeField]
  Touch _selectLevelsButton;

  [SerializeField]
  SpriteRenderer _previewSelect;

  [SerializeField]
  SpriteRenderer _previewBuy;

  bool _updateUI;

  public System.Action OnBuy;
  public System.Action OnSelect;
  public System.Action OnSelectLevels;

  /// <summary>
  /// These subscriptions are made in Start, independent of store readiness; until the menu is
  /// showing, a money change only sets the flag.
  /// </summary>
  private void Start() {
    if (_buyButton != null) {
      _buyButton.OnUp += OnBuyButton;
    }
    
    if (_selectButton != null) {
      _selectButton.OnUp += OnSelectButton;
    }

    if (_selectLevelsButton != null) {
      _selectLevelsButton.OnUp += OnSelectLevelsButton;
    }

    PersistenceManager<SyncData>.OnBlocksChanged += OnMoneyChanged;
  }

  protected override void OnDestroy() {
    if (_buyButton != null) {
      _buyButton.OnUp -= OnBuyButton;
		}
    
    if (_selectButton != null) {
      _selectButton.OnUp -= OnSelectButton;
		}

    PersistenceManager<SyncData>.OnBlocksChanged -= OnMoneyChanged;
    base.OnDestroy();
  }

	protected override bool MenuInitializingUpdate() {
    bool ready = false;

		if (_store.IsReady()) {
			ShopButton button;
			_buttons = new Touch[_store.ObjectList.Count];
			for (int i = 0; i < _store.ObjectList.Count; i++) {
				button = Instantiate(_buttonPrefab, Vector3.zero, Quaternion.identity);
				if (button != null) {
					button.transform.parent = _ui.transform;
					_buttons[i] = button.Button;
					_buttons[i].ID = i;
					button.Icon.sprite = _store.ObjectList[i].Icon;
					button.Lock = _store.ObjectList[i].Lock;
					button.UpdatePriceLock();
				}
			}

      // The preview starts on the background saved in LocalData, shown on both the select and buy
      // renderers.
      BackgroundSetting backgroundSetting = _store.GetBackground(LocalData.SelectedBackground);
      _previewSelect.sprite = backgroundSetting.Preview;
      _previewBuy.sprite = backgroundSetting.Preview;

			// The nulls give the page control no next or previous page buttons.
			_page.Setup (_buttons, null, null);

			ready = true;
		}

    return ready;
	}

  protected override void MenuShowingUpdate() {
    if (_updateUI) {
      _updateUI = false;
      UpdateUI();
    }
  }

  /// <summary>
  /// Each show resets to the select state with the saved background's preview, and the flag defers
  /// the price refresh to the next showing update.
  /// </summary>
  protected override void MenuShow(bool show) {
    if (show) {
      _updateUI = true;
      BackgroundSetting backgroundSetting = _store.GetBackground(LocalData.SelectedBackground);
      _previewSelect.sprite = backgroundSetting.Preview;
      _previewBuy.sprite = backgroundSetting.Preview;
      _buyButton.gameObject.SetActive(false);
      _selectButton.gameObject.SetActive(true);
    }
  }
  
  private void UpdateUI() {
    for (int i = 0; i < _buttons.Length; i++) {
			_buttons[i].GetComponent<ShopButton>().UpdatePriceLock();
		}
    
    _priceButton.UpdatePrice();
  }

  void OnMoneyChanged(int amount) {
    _updateUI = true;
  }

  void OnBuyButton(int id) {
    if (OnBuy != null) {
      OnBuy();
    }
  }

  void OnSelectButton(int id) {
    if (OnSelect != null) {
      OnSelect();
    }
  }

  void OnSelectLevelsButton(int id) {
    if (OnSelectLevels != null) {
      OnSelectLevels();
    }
  }

  /// <summary>
  /// Spends blocks on the background at this store index. Only a successful unlock logs the
  /// analytics event, swaps buy for select and saves the background as selected.
  /// </summary>
  public void Buy(int buttonID) {
    BackgroundSetting backgroundSetting = _store.ObjectList[buttonID];
    if (backgroundSetting != null && PersistenceManager<SyncData>.UnlockItemWithBlocks(backgroundSetting.Lock)) {
      Analytics.CustomEvent("unlock." + backgroundSetting.Lock.ID);
      _buyButton.gameObject.SetActive(false);
      _selectButton.gameObject.SetActive(true);
      SetSelectedBackground(buttonID);
    }
  }

  /// <summary>
  /// Only an unlocked background is saved, and Dirty marks LocalData as changed.
  /// </summary>
  public void SetSelectedBackground(int buttonID) {
    ItemLock lockSetting = _store.ObjectList[buttonID].Lock;
    if (!PersistenceManager<SyncData>.ItemIsLocked(lockSetting)) {
      LocalData.SelectedBackground = lockSetting.ID;
      LocalData.Dirty = true;
    }
  }

  /// <summary>
  /// An unlocked background hides the buy button and becomes the saved selection. A locked one only
  /// shows its preview, price and buy button, and the saved selection stays as it was.
  /// </summary>
  public void SelectBackground(int id) {
    if (!IsBackgroundLocked(id)) {
      ShowBuyButton(id, false);
      SetSelectedBackground(id);
    } else {
      ShowBuyButton(id, true);
    }
  }

  /// <summary>
  /// Both preview renderers show this background whether or not it is locked, and exactly one of
  /// the buy and select buttons stays active.
  /// </summary>
  public void ShowBuyButton(int backgroundID, bool show) {
    BackgroundSetting backgroundSetting = _store.ObjectList[backgroundID];
    if (show) {
      if (backgroundSetting != null) {
				_priceButton.UpdatePrice(backgroundSetting.Lock);
			}
      _updateUI = true;
    }
    
    _previewSelect.sprite = backgroundSetting.Preview;
    _previewBuy.sprite = backgroundSetting.Preview;
    _buyButton.gameObject.SetActive(show);
	  _selectButton.gameObject.SetActive(!show);
  }

  public bool IsBackgroundLocked(int buttonID) {
    return PersistenceManager<SyncData>.ItemIsLocked(_store.ObjectList[buttonID].Lock);
  }
}
