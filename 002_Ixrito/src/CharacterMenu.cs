/*
 * Lets the player preview and buy outfits for pilots in a character shop menu. Once both stores
 * report ready, the initializing update spawns one pilot model per character entry and one shop
 * button per outfit. It then groups those buttons into per-pilot lists that feed the paging
 * control. Button, money and back events only raise flags, and each showing update acts on at most
 * one of them, in the order back, refresh, buy. A tapped outfit is worn as a preview and is saved
 * for the shown pilot when it is unlocked or gets bought, and leaving the menu reapplies every
 * pilot's saved outfit.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrito.UI;
using Ixrito.UI.Menu;
using Touch = Ixrito.UI.Touch;
using Ixrito.Core;
using Ixrito.Persistence;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

public class CharacterMenu : MenuBase {

  [SerializeField]
  Touch _backButton;

  [SerializeField]
  Touch _buyButton;

  [SerializeField]
  BuyButton _priceButton;

  [SerializeField]
  GameObject _previewText;

  [SerializeField]
  Touch _nextPage;

  [SerializeField]
  Touch _prevPage;

  [SerializeField]
  CharacterStore _characterStore;

  [SerializeField]
  OutfitStore _outfitStore;

  [SerializeField]
  Transform _pilotPos;

	[SerializeField]
	ShopButton _buttonPrefab;

	[SerializeField]
	MenuPage _page;

  /// <summary>
  /// One spawned model per character-store entry, in store order, so an index here is also an index
  /// into that store's list and into _outfitButtons.
  /// </summary>
  Pilot[] _pilots;

  /// <summary>
  /// For each pilot, the outfit buttons whose outfit ID appears in that pilot's outfit list; one
  /// button object can sit in several lists.
  /// </summary>
  [SerializeField]
  List<Touch>[] _outfitButtons;

  public System.Action OnBack;

  /// <summary>
  /// Index into _pilots of the pilot matching the saved selection; it stays 0 when no ID matches,
  /// and every pilot is then left inactive.
  /// </summary>
  int _selectedPilotIndex;
  int _selectedOutfitIndex;

  bool _back;
  bool _updateUI;
  bool _buy;

  /// <summary>
  /// Removing a handler that was never added leaves a C# event unchanged, so this also works when
  /// initialization never ran.
  /// </summary>
  protected override void OnDestroy() {
    if (_backButton != null) {
      _backButton.OnUp -= BackButtonHandler;
    }
    
    if (_buyButton != null) {
			_buyButton.OnUp -= BuyButtonHandler;
		}

		PersistenceManager<SyncData>.OnBlocksChanged -= MoneyChangedHandler;

    OnMenuButtonUp -= MenuButtonUpHandler;
    
    base.OnDestroy();
  }

	/// <summary>
	/// Subscriptions are added once, on the update that finds both stores ready, so OnDestroy
	/// removes them all.
	/// </summary>
	protected override bool MenuInitializingUpdate() {
    bool ready = false;

		if (_characterStore.IsReady() && _outfitStore.IsReady()) {
      _backButton.OnUp += BackButtonHandler;
      _buyButton.OnUp += BuyButtonHandler;
      PersistenceManager<SyncData>.OnBlocksChanged += MoneyChangedHandler;
      OnMenuButtonUp += MenuButtonUpHandler;

      _pilots = new Pilot[_characterStore.ObjectList.Count];
      _outfitButtons = new List<Touch>[_characterStore.ObjectList.Count];
      for (int i = 0; i < _pilots.Length; i++) {
        Pilot pilot = Instantiate(_characterStore.ObjectList[i], _pilotPos.position, _pilotPos.rotation);
        _pilots[i] = pilot;
        _outfitButtons[i] = new List<Touch>();
        
        pilot.transform.localScale = _pilotPos.localScale;
        pilot.transform.parent = _pilotPos;

        // CompareTo returning 0 means equal IDs, so only the saved pilot starts visible.
        if (pilot.Lock.ID.CompareTo(PersistentData.SelectedPilot) == 0) {
          pilot.gameObject.SetActive(true);
          _selectedPilotIndex = i;
        } else {
          pilot.gameObject.SetActive(false);
        }
      }

			ShopButton button;
			// Button IDs equal outfit-store indexes, which lets Buy and SetOutFit index ObjectList
			// directly with _lastPressedButtonID.
			_buttons = new Touch[_outfitStore.ObjectList.Count];
			for (int i = 0; i < _outfitStore.ObjectList.Count; i++) {
				button = Instantiate(_buttonPrefab, Vector3.zero, Quaternion.identity);
				if (button != null) {
					button.transform.parent = _ui.transform;
					_buttons[i] = button.Button;
					_buttons[i].ID = i;
					SetOutfit (button, _outfitStore.ObjectList [i]);
					button.UpdatePriceLock ();
				}
			}

      // This must follow button creation because InitPage reads _buttons.
      for (int i = 0; i < _pilots.Length; i++) {
        InitPage(i);
      }

			_page.Setup (_outfitButtons[_selectedPilotIndex].ToArray(), _nextPage, _prevPage);
      
      SetOutFits();

			ready = true;
		}

		return ready;
	}
    
	protected override void MenuShowingUpdate() {
		// Unity also reports the Android back key as Escape, so both act like the back button.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			BackButtonHandler(0);
		}

    // Back saves the shown pilot as the selection and reapplies every saved outfit, dropping any
    // unbought preview before OnBack is raised.
    if (_back) {
      _back = false;
      _previewText.SetActive(false);
      _buyButton.gameObject.SetActive(false);
      PersistentData.SelectedPilot = _pilots[_selectedPilotIndex].Lock.ID;
      SetOutFits();
      if (OnBack != null) {
        OnBack();
      }
    } else if (_updateUI) {
      _updateUI = false;
      UpdateUI();
    } else if (_buy) {
      _buy = false;
      Buy(_lastPressedButtonID);
    }
	}

  /// <summary>
  /// Adds buttons in outfit-store order, and a duplicate ID in the pilot's Outfits array adds the
  /// same button twice.
  /// </summary>
  private void InitPage(int pilot) {
    string[] outfits = _characterStore.ObjectList[pilot].Outfits;
    for (int i = 0; i < _buttons.Length; i++) {
      for (int j = 0; j < outfits.Length; j++) {
        if (_outfitStore.ObjectList[i].Lock.ID.Equals(outfits[j])) {
          _outfitButtons[pilot].Add(_buttons[i]);
        }
      }
    }
  
    SetupPage();
  }

  /// <summary>
  /// Shows the selected pilot's buttons and hides those in every other pilot's list.
  /// </summary>
  private void SetupPage() {
    for (int i = 0; i < _outfitButtons.Length; i++) {
      for (int j = 0; j < _outfitButtons[i].Count; j++) {
        _outfitButtons[i][j].gameObject.SetActive(i == _selectedPilotIndex);
      }
    }
  }

	private void SetOutfit(ShopButton button, Outfit outfit) {
		button.Icon.sprite = outfit.Icon;
    button.Text.SetText(outfit.Name);
		button.Lock = outfit.Lock;
	}

  private void SetOutFits() {
    for (int i = 0; i < _pilots.Length; i++) {
      string outfitID = PersistenceManager<SyncData>.Data.GetOutfit(_pilots[i].Lock.ID);
      _pilots[i].SetOutFit(_outfitStore.GetOutfit(outfitID).Skin);
    }
  }
  
  /// <summary>
  /// With _lastPressedButtonID at -1, the final step does nothing, because SetOutFit ignores
  /// negative indexes.
  /// </summary>
  private void UpdateUI() {
    for (int i = 0; i < _buttons.Length; i++) {
			_buttons[i].GetComponent<ShopButton>().UpdatePriceLock();
		}

    _priceButton.UpdatePrice();
    SetOutFit(_lastPressedButtonID);
  }

  protected override void MenuShow(bool show) {
    if (show) {
      // -1 means no outfit is pressed, so showing the menu refreshes prices without previewing or
      // saving an outfit.
      _lastPressedButtonID = -1;
      UpdateUI();
    }
  }

  /// <summary>
  /// The outfit is put on the selected pilot as a preview in both cases. An unlocked outfit is
  /// saved for that pilot and the buy controls hide; a locked one shows its price and the buy
  /// button while the preview stays.
  /// </summary>
  private void SetOutFit(int outfitButtonIndex) {
    if (_outfitStore != null && outfitButtonIndex >= 0 && outfitButtonIndex < _outfitStore.ObjectList.Count) {
      Outfit outfit = _outfitStore.ObjectList[outfitButtonIndex];
			_pilots[_selectedPilotIndex].SetOutFit(outfit.Skin);
			if (!PersistenceManager<SyncData>.ItemIsLocked(outfit.Lock)) {
        _previewText.SetActive(false);
			  _buyButton.gameObject.SetActive(false);
        PersistentData.SetOutfit(_pilots[_selectedPilotIndex].Lock.ID, outfit.Lock.ID);
			} else {
				_priceButton.UpdatePrice(outfit.Lock);
        _previewText.SetActive(true);
        _buyButton.gameObject.SetActive(true);
      }
		}
	}

	private void Buy(int buttonID) {
		if (_outfitStore != null && buttonID >= 0 && buttonID < _outfitStore.ObjectList.Count) {
			Outfit outfit = _outfitStore.ObjectList[buttonID];
			if (outfit != null) {
				// On a failed unlock nothing changes, so the locked preview and the buy button
				// stay visible.
				if (PersistenceManager<SyncData>.UnlockItemWithBlocks(outfit.Lock)) {
					Analytics.CustomEvent("unlock." + outfit.Lock.ID);
          // Saved under the pilot shown, as SetOutFit does; SelectedPilot is updated only on back.
          PersistentData.SetOutfit(_pilots[_selectedPilotIndex].Lock.ID, outfit.Lock.ID);
          SetOutFits();
          _previewText.SetActive(false);
					_buyButton.gameObject.SetActive(false);
				}
			}
		}
	}

	private void MoneyChangedHandler(int amount) {
		_updateUI = true;
	}

  /// <summary>
  /// Any menu button release, including an outfit tap, schedules a refresh, and that refresh
  /// previews the last pressed outfit.
  /// </summary>
  private void MenuButtonUpHandler(int id) {
    _updateUI = true;
  }

  private void BuyButtonHandler(int id) {
    _buy = true;
	}

	void BackButtonHandler(int id) {
    _back = true;
	}

  /// <summary>
  /// Matches on the saved ID instead of _selectedPilotIndex; returns null when nothing matches and
  /// the last match when several do.
  /// </summary>
  public Transform GetActivePilot() {
    string pilotID = PersistentData.SelectedPilot;
    Transform pilot = null;
    for (int i = 0; i < _pilots.Length; i++) {
      if (_pilots[i].Lock.ID.Equals(pilotID)) {
        pilot = _pilots[i].transform;
      }
    }
    return pilot;
  }

  /// <summary>
  /// _selectedPilotIndex is left unchanged here.
  /// </summary>
  public void SetActivePilot() {
    string pilotID = PersistentData.SelectedPilot;
    for (int i = 0; i < _pilots.Length; i++) {
      if (_pilots[i].Lock.ID.Equals(pilotID)) {
        _pilots[i].gameObject.SetActive(true);
      } else {
        _pilots[i].gameObject.SetActive(false);
      }
    }
  }
}
