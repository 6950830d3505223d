/*
 * Opens and closes a hangar door made of two sets of sliding panels. HangarDoor runs an outer
 * state machine driven by the _open and _close flags that OpenDoor and CloseDoor set. On a
 * transition it forwards the request to the Left and Right Doors, then waits until both report the
 * matching end state. Each Doors object runs its own state machine, ticked from HangarDoor.Update
 * every frame after the outer switch. It slides its panels along their local z axis one stage at a
 * time and snaps them back to recorded positions once closing ends.
 */
using UnityEngine;
using System;

public class HangarDoor : MonoBehaviour
{
	enum STATE
	{
		CLOSED,
		OPENING,
		OPEN,
		CLOSING
	}

	[Serializable]
	private class Doors
	{
		enum STATE
		{
			LIMBO,
			CLOSED,
			OPENING,
			OPEN,
			CLOSING
		}

		[SerializeField]	private Transform []	_doors;
		[SerializeField]	private Vector3 []		_closedPos;

		private int _currentDoor;
		[SerializeField]	private float _distance;
		[SerializeField]	private float _currentDistance;

		public float Speed = 20f;

		/// <summary>
		/// Starts at LIMBO, the enum's zero value, so the first Update records the panels' resting
		/// positions before any request is handled.
		/// </summary>
		private STATE _state;			// Internal state machine

		// External events
		private bool _open;
		private bool _close;

		public void OpenDoor()
		{
			_open = true;
		}

		public void CloseDoor()
		{
			_close = true;
		}

		public bool IsOpen()
		{
			return _state == STATE.OPEN;
		}
		public bool IsClosed()
		{
			return _state == STATE.CLOSED;
		}

		// Resets all incoming events for now
		private void ResetEvents() {
			_open = false;
			_close = false;
		}

		private void GetClosedPos()
		{
			if (_doors != null && _doors.Length > 0) {
				_closedPos = new Vector3[_doors.Length];
				for (int a = 0; a < _doors.Length; a++) {
					_closedPos[a] = _doors[a].localPosition;
				}
			}
		}

		private void SetClosedPos()
		{
			if (_doors != null && _doors.Length > 0) {
				for (int a = 0; a < _doors.Length; a++) {
					_doors[a].localPosition = _closedPos[a];
				}
			}
		}

		// Standard state-machine update
		// So FPS independent no matter what
		public void Update() {

			switch( _state ) {
			// Gets Pose Where Door is Actually CLOSED
			case STATE.LIMBO:
				GetClosedPos();
				_state = STATE.CLOSED;
				break;

			case STATE.CLOSED: 
				if( _open ) {
					ResetEvents ();
					_currentDoor = 0;
					// Only the gap between the first two panels is measured here; that same
					// _distance is used for every later stage and again by CLOSING, which does not
					// measure anew.
					_distance = SetDistance (_doors, _currentDoor);
					_currentDistance = 0f;
					_state = STATE.OPENING;
				}
				break;

			case STATE.OPENING: {
				float Step;
				// A frame of 0.5 s or longer moves a fixed Speed * 0.01 instead, so a single long
				// frame cannot jump a stage; with Speed 20 a 0.016 s frame steps 0.32 and a 0.6 s
				// frame steps 0.2.
				if (Time.deltaTime < 0.5f) {
					Step = Speed * Time.deltaTime;
				} else {
					Step = Speed * 0.01f;
				}
				_currentDistance += Mathf.Abs (Step);
				// Crossing the stage length advances to the next panel without moving this frame.
				// Example: with _distance 3 and step 0.32 the panels move for nine frames (2.88),
				// and the tenth frame reaches 3.2 and advances.
				if (_currentDistance > _distance) {
					_currentDoor++;
					if (_currentDoor < _doors.Length) {
						_currentDistance  = 0f;
					}
				} else {
					Move(Step);
				}
				if (_currentDoor >= _doors.Length) {
					_state = STATE.OPEN;
				}
			}
				break;
				
			case STATE.OPEN:
				if( _close ) {
					ResetEvents ();
					_currentDoor = 0;
					_currentDistance = 0f;
					_state = STATE.CLOSING;
				}
				break;

			case STATE.CLOSING: {
				float Step;
				if (Time.deltaTime < 0.5f) {
					Step = -Speed * Time.deltaTime;
				} else {
					Step = -Speed * 0.01f;
				}
				_currentDistance += Mathf.Abs (Step);
				if (_currentDistance > _distance) {
					_currentDoor++;
					if (_currentDoor < _doors.Length) {
						_currentDistance  = 0f;
					}
				} else {
					Move(Step);
				}
				if (_currentDoor >= _doors.Length) {
					// Snapping to the positions captured in LIMBO removes the difference left by
					// stepping with frame-dependent amounts.
					SetClosedPos();
					_state = STATE.CLOSED;
				}
			}
				break;
			}
		}

		// Sets the distance between doors
		// (so closing/opening speed remains constant)
		private float SetDistance(Transform []doors,int currentDoor) {
			// Reads the next segment at currentDoor + 1; a last or single segment has no distance.
			if (doors != null && currentDoor + 1 < doors.Length) {
				// Example: panels at local z 0 and 4 with lossy z scale 1 give |(0 - 4) * 0.75 *
				// 1| = 3.
				float d1 = doors [currentDoor].localPosition.z;
				return Mathf.Abs ((d1 - doors [currentDoor + 1].localPosition.z) * 0.75f * _doors [currentDoor].lossyScale.z);
			} else {
				return 0f;
			}
		}

		private float SetCloseDistance()
		{
			if (_doors != null && _currentDoor < _doors.Length)
			{
				float d1 = _doors[_doors.Length-1].localPosition.z;
				return Mathf.Abs( d1 - _closedPos[_doors.Length-1].z ) * _doors[_currentDoor].lossyScale.z;
			}
			else
			{
				return 0f;
			}
		}


		// Animates all doors up to currentDoor
		private void Move(float step) {
			if (_currentDoor < _doors.Length) {
				for (int a = 0; a <= _currentDoor; a++) {
					_doors [a].Translate (0f, 0f, step,Space.Self);
				}
			}
		}
	}

	[SerializeField]	private Doors		Left;
	[SerializeField]	private Doors		Right;

	[SerializeField]	private STATE	_state;			// Internal state machine

	// External events
	private bool _open;
	/// <summary>
	/// Both flags stay set until the outer state that consumes them is reached, so CloseDoor during
	/// OPENING closes the hangar as soon as it is fully open; ResetEvents then clears both,
	/// dropping any opposite request made meanwhile.
	/// </summary>
	private bool _close;

	// Standard state-machine update
	// So FPS independent no matter what
	void Update() {

		switch( _state ) {
		case STATE.CLOSED: 
			if( _open ) {
				ResetEvents ();
				Left.OpenDoor ();
				Right.OpenDoor ();
				_state = STATE.OPENING;
			}
			break;
			
		case STATE.OPENING:
			// OPEN and CLOSED are reached only once both sides report them, so a new request waits
			// until then.
			if( Left.IsOpen() && Right.IsOpen() ) {
				_state = STATE.OPEN;
			}
			break;
			
		case STATE.OPEN:
			if( _close ) {
				ResetEvents ();
				Left.CloseDoor ();
				Right.CloseDoor ();
				_state = STATE.CLOSING;
			}
			break;

		case STATE.CLOSING:
			if( Left.IsClosed() && Right.IsClosed() ) {
				_state = STATE.CLOSED;
			}
			break;
		}

		Left.Update ();
		Right.Update ();
	}

	// Resets all incoming events for now
	void ResetEvents() {
		_open = false;
		_close = false;
	}

	[ContextMenu("OPEN")]
	public void OpenDoor() {
		_open = true;
	}

	[ContextMenu("CLOSE")]
	public void CloseDoor() {
		_close = true;
	}
}
