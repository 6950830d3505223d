using UnityEngine;
using Ixrito.Language;
using Ixrito.Persistence;
using Ixrito.UI;
using Ixrito.UI.Menu;
using Touch = Ixrito.UI.Touch;

/// <summary>
/// Paged list of paint jobs that previews a skin on the selected plane and sells locked ones.
/// </summary>
public class SelectSkinMenu : MenuBase {

	[SerializeField] private Touch _backButton;
	[SerializeField] private Touch _nextPage;
	[SerializeField] private Touch _prevPage;
	[SerializeField] private PaintStore _store;
	[SerializeField] private ShopButton _buttonPrefab;
	[SerializeField] private MenuPage _page;
	[SerializeField] private SelectPlane _planeSelectMenu;
	[SerializeField] private GameObject _previewText;
	[SerializeField] private Touch _buyButton;
	[SerializeField] private BuyButton _buyButtonPrice;
	private bool _back;
	private bool _updateUI;
	private bool _buy;

	public System.Action OnBack;

	protected override void ResetEvents() {
		base.ResetEvents();
		_back = false;
	}

	void Start()
	{
		if(_backButton != null)
		{
			_backButton.OnUp += BackButtonHandler;
		}
		if(_buyButton != null)
		{
			_buyButton.OnUp += BuyButtonHandler;
		}

		PersistenceManager<SyncData>.OnBlocksChanged += MoneyChangedHandler;
		
		OnMenuButtonUp += MenuButtonUpHandler;
	}

	protected override void OnDestroy()
	{
		if(_backButton != null)
		{
			_backButton.OnUp -= BackButtonHandler;
		}
		if(_buyButton != null)
		{
			_buyButton.OnUp -= BuyButtonHandler;
		}
		
		PersistenceManager<SyncData>.OnBlocksChanged -= MoneyChangedHandler;
		OnMenuButtonUp -= MenuButtonUpHandler;
		
		base.OnDestroy();
	}
	
	protected override bool MenuInitializingUpdate()
	{
		bool ret = false;

		if(_store.IsReady())
		{
			// One button per paint job; each button's ID is its index in ObjectList, which Buy and
			// GetSkin rely on.
			_buttons = new Touch[_store.ObjectList.Count];
			ShopButton button;
			for(int i = 0; i < _store.ObjectList.Count; i++)
			{
				button = Instantiate(_buttonPrefab, Vector3.zero, Quaternion.identity);
				if(button !=  null)
				{
					button.transform.parent = _ui.transform;
					_buttons[i] = button.Button;
					_buttons[i].ID = i;
					button.Icon.sprite = _store.ObjectList[i].Icon;
					button.Text.SetText(_store.ObjectList[i].Name);
					button.Lock = _store.ObjectList[i].Lock;
					button.UpdatePriceLock();
				}
			}
			_page.Setup(_buttons, _nextPage, _prevPage);
			ret = true;
		}
		return ret;
	}

	protected override void MenuShowingUpdate()
	{
		// Escape counts as back; buy and preview UI are hidden before OnBack runs.
		if(_back || Input.GetKeyDown(KeyCode.Escape))
		{
			ResetEvents();
			if(_buyButton != null) {
				_buyButton.gameObject.SetActive(false);
			}
			if(_previewText != null){
				_previewText.SetActive(false);
			}
			if(OnBack != null)
			{
				OnBack();
			}
		}
		else if(_updateUI)
		{
			_updateUI = false;

			UpdateUI();
		}
		else if(_buy)
		{	
			_buy = false;
			Buy (_lastPressedButtonID);
		}
	}

	void UpdateUI()
	{
		for(int i = 0; i < _buttons.Length; i++)
		{
			_buttons[i].GetComponent<ShopButton>().UpdatePriceLock();
		}

		// -1 means no skin button pressed yet.
		if(_lastPressedButtonID != -1)
		{
			// A locked skin is applied as a preview only; an unlocked one is saved for the plane.
			_planeSelectMenu.SetSkin(_lastPressedButtonID, PersistenceManager<SyncData>.ItemIsLocked( GetSkin(_lastPressedButtonID).Lock));
			// Buying is offered only for a locked skin on an unlocked plane.
			ShowBuyButton(PersistenceManager<SyncData>.ItemIsLocked( GetSkin(_lastPressedButtonID).Lock) && ! _planeSelectMenu.SelectedPlaneIsLocked() , _lastPressedButtonID);
		}
		_buyButtonPrice.UpdatePrice();
	}

	void MenuButtonUpHandler(int id){
		_updateUI = true;
	}
	
	void ShowBuyButton(bool show, int buttonIndex)
	{
		if(show)
		{
			PaintJob skin = _store.ObjectList[buttonIndex];
			_buyButtonPrice.UpdatePrice(skin.Lock);
		}
		_previewText.SetActive(show);
		_buyButton.gameObject.SetActive(show);
	}
	
	void Buy(int buttonID)
	{
		if(_store != null)
		{
			// Ignores the -1 "nothing pressed" id and any out-of-range index.
			if((buttonID >=0 ) && (buttonID < _store.ObjectList.Count)) {
				ItemLock skin = _store.ObjectList[buttonID].Lock;
				if(PersistenceManager<SyncData>.UnlockItemWithBlocks(skin))
				{
					UnityEngine.Analytics.Analytics.CustomEvent("unlock." + skin.ID);
					_buyButton.gameObject.SetActive(false);
					_previewText.SetActive(false);
					// Saves the new skin for the selected plane, then refreshes every pedestal
					// from saved data.
					_planeSelectMenu.SetSkin(skin.ID);
					_planeSelectMenu.ResetSkins();
				}
			}
		}
	}

	PaintJob GetSkin (int buttonID) {
		return _store.ObjectList[buttonID];
	}
	
	void BuyButtonHandler(int id){
		_buy = true;
	}

	void MoneyChangedHandler(int amount)
	{
		_updateUI = true;
	}

	void BackButtonHandler(int id){
		_back = true;
	}
}
