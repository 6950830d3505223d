using UnityEngine;
using UnityEngine.Analytics;
using Ixrito.Language;
using Ixrito.Persistence;
using Ixrito.UI;

/// <summary>
/// Drives a ring of pedestals, one per plane, evenly spaced by angle; Angle is in degrees and
/// pedestal i sits at i * 360 / count.
/// </summary>
public class PlaneCarousel : MonoBehaviour {
	private enum STATE {
		LIMBO,
		LOADING,
		IDLE,
		MOVING_TO_NEXT_PEDESTAL,
		MOVING_TO_PREV_PEDESTAL
	}

	public float Radius = 8.5f;
	public float TurnSpeed = 1.0f;

	[SerializeField] private Pedestal [] _pedestal;
	[SerializeField] private TextMesh _planeSpecs;
	[SerializeField] private PlaneSettingsUI _planeSettings;
	[SerializeField] private PlaneStore _planeStore;
	[SerializeField] private CharacterMenu _characterMenu;
	[SerializeField] private CharacterStore _pilotStore;
	[SerializeField] private OutfitStore _outfitStore;
	public float Angle;
	private int _selectedPlane;
	private int _targetPlane;
	[SerializeField] private float _targetAngle;
	private bool _align = true;
	[SerializeField] private float [] _angles;
	[SerializeField] private STATE _state;
	private bool _go;
	private bool _stopRotatingAtIdle;

	[SerializeField] private PaintStore _paintStore;

	public System.Action<bool> OnPlaneSelected;

	public bool IsReady() {
		return _state != STATE.LIMBO && _state != STATE.LOADING;
	}

	public void Go() {
		_go = true;
	}

	private void ChangeState(STATE newState) {
		switch(newState) { 
			case STATE.IDLE:
				_targetPlane = _selectedPlane;
				
				if (_stopRotatingAtIdle) {
					_stopRotatingAtIdle = false;
				} else {
					_pedestal[_selectedPlane].StartRotating();
				}
				ResetPedestalRotations();
				break; 
			default:
				ResetPedestalRotations();
				break;
		}
		_state = newState;
		
	}

	void Update() {
		// LIMBO waits for Go() and all stores; LOADING waits for every pedestal's specs; IDLE
		// starts a turn when the target differs or an align is requested.
		switch(_state) {
			case STATE.LIMBO:
				if (_go && _paintStore.IsReady() && _planeStore.IsReady() && _pilotStore.IsReady()) {
					_go = false;
					InitAngles();
					ChangeState(STATE.LOADING);
				}
				break;
				
			case STATE.LOADING:
				if(SpecsReady()) {
					ChangeState(STATE.IDLE);
					for (int i = 0; i < _pedestal.Length; ++i) {
						// Starts at the saved plane model; with no match the target stays on the
						// current selection.
						if (_pedestal[i].GetID().Equals(PersistentData.PlaneModel)){ 
							_targetPlane = i;
						}
					}
				}
				break;

			case STATE.IDLE:
				// An align with no pending target snaps to whichever pedestal is nearest the
				// dragged angle.
				if (_targetPlane != _selectedPlane || _align) {
					if (_align) {
						_align = false;
						if (_targetPlane == _selectedPlane) {
							_targetPlane = ClosestPedestal();
						}
					}
					SelectPlane(_targetPlane);
				
					// Stopped here and restarted by ChangeState(IDLE) once the turn ends, so only
					// the settled plane spins.
					_pedestal[_selectedPlane].StopRotating();
				
					if (Angle < _targetAngle) {
						ChangeState(STATE.MOVING_TO_NEXT_PEDESTAL);
					} else {
						ChangeState(STATE.MOVING_TO_PREV_PEDESTAL);
					}
				}
				break;

			case STATE.MOVING_TO_NEXT_PEDESTAL:
				if (Angle < _targetAngle) {
					Angle += TurnSpeed * Time.deltaTime;
				}else {
					//hack
					Angle = _targetAngle;
					ChangeState(STATE.IDLE);
				} 
				break;

			case STATE.MOVING_TO_PREV_PEDESTAL:
				if (Angle > _targetAngle) {
					Angle -= TurnSpeed * Time.deltaTime;
				} else {
					//hack
					Angle = _targetAngle;
					ChangeState(STATE.IDLE);
				}
				break;
		}
		
		PositionPedestals();
	}

	private bool SpecsReady() {
		bool ret = true;
		for (int i = 0; i < _pedestal.Length; ++i) {
			ret = ret && _pedestal[i].SpecsReady();
		}
		return ret;
	}

	private void InitAngles() {

		_angles = new float[_pedestal.Length];
		// Four pedestals give 90 degree steps: 0, 90, 180, 270.
		float a = 360.0f / _pedestal.Length; 
		float degree = 0.0f;
		for (int i = 0; i < _angles.Length; ++i) {
			
			string skinID;
			// Assumes ObjectList has at least as many entries as pedestals, in the same order.
			string defaultSkin = _planeStore.ObjectList[i].GetComponent<PlaneSettings>().DefaultPaintJob;

			skinID = PersistenceManager<SyncData>.Data.GetSkin(_planeStore.ObjectList[i].Lock.ID, defaultSkin);
			_pedestal[i].Skin = _paintStore.GetPaintJob(skinID).Skin;
			_pedestal[i].SetPlane(_planeStore.ObjectList[i]);
			_angles[i] = degree;
			degree += a;
		}
	}

	private int ClosestPedestal() {
		int index = 0;
		float cDist, soFarDist = 0.0f;
		for (int i = 0; i < _angles.Length; ++i) {
			// DeltaAngle wraps, so 350 is 10 degrees from 0, not 350.
			cDist = Mathf.Abs(Mathf.DeltaAngle(Angle, _angles[i]));
			if (i == 0 || cDist < soFarDist) {
				soFarDist = cDist;
				index = i;
			}
		}
		return index;
	}

	private void PositionPedestals() {
		if (_pedestal.Length > 0) {
			// Works in radians; the ring is drawn half as wide on x as deep on z, and the PI
			// offset puts the selected pedestal at the front.
			float gap = 2.0f * Mathf.PI / _pedestal.Length; 
			float radians = Mathf.PI + Angle * Mathf.PI / 180.0f;
			for (int i = 0; i < _pedestal.Length; ++i) {
				_pedestal[i].transform.localPosition = new Vector3(.5f * Radius * Mathf.Sin(radians), 0,
			                                        Radius*1f*Mathf.Cos(radians) );
				// Subtracting matches the clockwise ordering of _angles, so pedestal i is front
				// when Angle equals _angles[i].
				radians -= gap;
			}
		}
	}

	public void StopAndResetRotation() {
		for (int i = 0; i < _pedestal.Length; ++i) {
			_pedestal[i].StopRotating();
			_pedestal[i].ResetRotation();
		}
	}

	public void ResumeRotations() {
		for (int i = 0; i < _pedestal.Length; ++i) {
			if (i == _selectedPlane) {
				_pedestal[i].StartRotating();
			}
		}
	}

	public bool SelectedPlaneIsLocked() {
		return _pedestal[_selectedPlane].IsLocked();
	}


	private void SelectPlane (int planeIndex) {
		
		_pedestal[_selectedPlane].StopRotating();

		_selectedPlane = planeIndex;
		
		// Locked planes are shown but never stored as the player's model or given a pilot.
		bool locked = _pedestal[_selectedPlane].IsLocked();

		if (!locked) {
			PersistentData.PlaneModel = _pedestal[_selectedPlane].GetID();
			_pedestal[_selectedPlane].SetPilot(_characterMenu.GetActivePilot());
		}

		_planeSettings.SetBars(_pedestal[_selectedPlane].AirSpeed, _pedestal[_selectedPlane].TurnSpeed);

		if (OnPlaneSelected != null) {
			OnPlaneSelected(locked);
		}
		
		if (_pedestal.Length > 0) {
			// Normalizing to [-180, 180] first keeps the target from drifting by whole turns.
			while (Angle > 180.0f) {
				Angle -= 360.0f;
			}
			while (Angle < -180.0f) {
				Angle += 360.0f;
			}

			float pedestalAngle = 360.0f / _pedestal.Length;
			_targetAngle = planeIndex * pedestalAngle;
			
			// Takes the short way round: from Angle 170 toward 270 (count 4, index 3) the delta is
			// +100, so the target becomes 270 rather than -90.
			float deltaAngle = Mathf.DeltaAngle(Angle, _targetAngle);
			_targetAngle = Angle + deltaAngle;
		}
		for (int i = 0; i < _pedestal.Length; ++i) {
			_pedestal[i].PlayEngineSound(i == planeIndex);
		}
	}

	[ContextMenu("Align to angle")]
	public void AlignToAngle() {
		_align = true;
	}

	public void SelectNextPlane() {
		_targetPlane++;
		if (_targetPlane >= _pedestal.Length) {
			_targetPlane = 0;
		}
	}

	public void HideUnselectedPlanes(bool hide) {
		for (int i = 0; i < _pedestal.Length; ++i) {
			// With hide set, only the target pedestal stays visible; with it cleared, all are
			// shown.
			if (hide && i == _targetPlane) {
				_pedestal[i].gameObject.SetActive(true);
			} else {
				_pedestal[i].gameObject.SetActive(!hide);
			}
		}
	}

	public void HighLightSelectedPlane(bool stopRotating) {
		_stopRotatingAtIdle = stopRotating;
		for (int i = 0; i < _pedestal.Length; ++i) {
			if (_pedestal[i].GetID().Equals(PersistentData.PlaneModel)){ 
				_targetPlane = i;
			}
		}
	}

	public void SelectPrevPlane() {
		_targetPlane--;
		if (_targetPlane < 0) {
			_targetPlane = _pedestal.Length -1;
		}
	}

	public void ResetSkins() {
		
		for (int i = 0; i < _pedestal.Length; ++i) {
			// Unlike InitAngles, this falls back to a fixed paint job id rather than each plane's
			// own default.
			_pedestal[i].Skin = _paintStore.GetPaintJob(PersistenceManager<SyncData>.Data.GetSkin(_pedestal[i].GetID(), "PaintJob001")).Skin;
		}
	}

	public void SetSkin(string skinID) {
		
		if (!_pedestal[_selectedPlane].IsLocked()) {
			PersistentData.SetSkin(_pedestal[_selectedPlane].GetID(), skinID);
		}
		
	}

	public void SetSkin(int buttonId, bool preview) {
		Pedestal p;
		PaintJob skin = _paintStore.ObjectList[buttonId];

		p = _pedestal[_selectedPlane];
		// A preview changes the shown skin only; nothing is persisted, and locked planes are left
		// untouched.
		if (!preview && !p.IsLocked()) {	
			PersistentData.SetSkin(p.GetID(), skin.Lock.ID);
		}

		if (!p.IsLocked()) {
			p.Skin = skin.Skin;
		}
	}

	public void ResetPedestalRotations () {
		
		if (_pedestal != null) {
			for (int i = 0; i < _pedestal.Length; ++i) {
				_pedestal[i].ResetRotation();
			}
		}
	}

	public bool BuySelectedPlane() {
		bool bought = false;

		//subtract blocks and activate object
		bought = _pedestal[_selectedPlane].BuyPlane();
		if (bought) {
			Analytics.CustomEvent("unlock." + _pedestal[_selectedPlane].GetID());
			
			// A bought plane gets its default paint unlocked and applied, and becomes the saved
			// model.
			PaintJob paint = _paintStore.GetPaintJob(_pedestal[_selectedPlane].DefaultPaintJob());
			if (paint != null) {
				PersistenceManager<SyncData>.UnlockItem(paint.Lock.ID, true);
				PersistentData.SetSkin(_pedestal[_selectedPlane].GetID(), paint.Lock.ID);
				PersistentData.PlaneModel = _pedestal[_selectedPlane].GetID();
			}
			
			_pedestal[_selectedPlane].SetPilot(_characterMenu.GetActivePilot());

		}

		return bought;
	}

	public int GetPrice() {
		return _pedestal[_selectedPlane].GetPrice();
	}
	
	public ItemLock GetLock() {
		return _pedestal[_selectedPlane].GetLock();
	}
}
