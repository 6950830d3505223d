using UnityEngine;
using Ixrito.Language;
using Ixrito.Persistence;
using Ixrito.Tools.Motion;
using Ixrito.UI;
using Ixrito.UI.Menu;
using Touch = Ixrito.UI.Touch;

/// <summary>
/// Menu wrapper that feeds button, buy and drag input into the carousel once per frame.
/// </summary>
public class SelectPlane : MenuBase {
	private enum DRAG_STATE {
		IDLE,
		DRAGGING
	}

	[SerializeField] private Camera _uiCamera;
	private bool _nextPlane;
	private bool _prevPlane;
	private bool _carouselStarted;
	[SerializeField] private PlaneCarousel _carousel;
	[SerializeField] private Mover _carouselMover;
	[SerializeField] private Touch _buyButton;
	[SerializeField] private BuyButton _buyButtonPrice;

	public System.Action<bool> OnPlaneSelected;
	public System.Action OnPlaneBought;
	private float _lastPosX;
	private float _dragSpeed = 500f;
	private bool _buy;
	private DRAG_STATE _dragState;

	void Start()
	{
		PersistenceManager<SyncData>.OnBlocksChanged += OnMoneyChanged;
	}

	protected override void OnDestroy() {
		PersistenceManager<SyncData>.OnBlocksChanged -= OnMoneyChanged;
		base.OnDestroy();
	}

	private void OnMoneyChanged(int amount)
	{
		_buyButtonPrice.UpdatePrice();
	}

	protected override bool MenuInitializingUpdate() {
		
		// Go() is sent once; the carousel then waits in LIMBO until its stores are ready.
		if (!_carouselStarted) {
			_carouselStarted = true;
			_carousel.Go();
		}
		
		// Subscribes on the readiness frame; relies on MenuInitializingUpdate not running again
		// after it returns true.
		if (_carousel.IsReady()) {
			_carousel.OnPlaneSelected += PlaneSelected;
			_buyButton.OnUp += OnBuy;
		}
		
		return _carousel.IsReady();
	}

	protected override void MenuShowingUpdate() {
		if (_carousel != null) {
		// Only one input action is handled per frame, in this priority order.
		if (_nextPlane) {
			_nextPlane = false;
			_carousel.SelectNextPlane();		
		} else if (_buy) {
			_buy = false;
			if (_carousel.BuySelectedPlane()) {
				if (OnPlaneBought != null) {
					OnPlaneBought ();
				}

				_buyButton.gameObject.SetActive(false);
				// Saves straight after a purchase so the unlock is written without waiting for a
				// later save.
				PersistenceManager<SyncData>.SaveIfDirty(true);
				
				if (OnPlaneSelected != null) {
					OnPlaneSelected(false);
				}
			}
		} else if (_prevPlane) {
			_prevPlane = false;
			_carousel.SelectPrevPlane();
		} else if (Input.GetMouseButtonDown(0)) {
			// Drags only start in the lower half of the screen and not over layer 5 (Unity's UI
			// layer), so buttons keep their taps.
			if (Input.mousePosition.y < Screen.height/2) {
				Ray ray = _uiCamera.ScreenPointToRay(Input.mousePosition);
				if (!Physics.Raycast(ray, 1000, 1 << Layers.UI)) {
					_dragState = DRAG_STATE.DRAGGING;
				}
			}	
			_lastPosX = Input.mousePosition.x;
			
		} else if (Input.GetMouseButtonUp(0) && _dragState == DRAG_STATE.DRAGGING) {
			_dragState = DRAG_STATE.IDLE;
			// On release the carousel snaps to the nearest pedestal.
			_carousel.AlignToAngle();
		} else if (Input.GetMouseButton(0)) {
			if (Input.mousePosition.y < Screen.height/2 && _dragState == DRAG_STATE.DRAGGING) {
				// A full screen-width swipe turns the carousel by _dragSpeed degrees (500).
				_carousel.Angle += (_lastPosX - Input.mousePosition.x) / Screen.width * _dragSpeed;
			}
			_lastPosX = Input.mousePosition.x;
		}
		}
	}

	protected override void OnButtonUp(int id) {
		base.OnButtonUp(id);
		
		switch(id) {
			case 0:
				_prevPlane = true;
				break;
			case 1:
				_nextPlane = true;
				break;
		}
	}

	private void PlaneSelected(bool locked) {
		_buyButton.gameObject.SetActive(locked);
		_buyButtonPrice.UpdatePrice(_carousel.GetLock());
		
		if (OnPlaneSelected != null) {
			OnPlaneSelected(locked);
		}
	}

	public void StopAndResetRotations() {
		_carousel.StopAndResetRotation();
	}

	public void ResumeRotations() {
		_carousel.ResumeRotations();
	}

	public bool SelectedPlaneIsLocked() {
		return _carousel.SelectedPlaneIsLocked();
	}

	public void ResetSkins() {
		_carousel.ResetSkins();
	}

	public void SetSkin(string skinID) {
		_carousel.SetSkin(skinID);
	}

	public void SetSkin(int buttonId, bool preview) {
		_carousel.SetSkin(buttonId, preview);
	}

	public void OnBuy(int id) {
		_buy = true;
	}

	public void HighlightSelectedPlane(bool stopRotating) {
		// Only acts while the selected plane is locked.
		if (_carousel.SelectedPlaneIsLocked()) {
			_carousel.HighLightSelectedPlane (stopRotating);
		}
	}

	public void HideUnselectedPlanes (bool hide) {
		_carousel.HideUnselectedPlanes(hide);
	}

	public void MoveToTarget(int target) {
		_carousel.ResetPedestalRotations();
		_carouselMover.SetTarget (target);
		_carouselMover.GoToTarget ();
	}

	public void ResetPedestals () {
		_carousel.ResetPedestalRotations();
	}
}
