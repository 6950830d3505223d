/*
 * Once Go has been called, reads PersistentData.ControlMode and enables the matching input: DIRECT
 * turns on DirectControls with its UI, while FOLLOW_TOUCH and STICK turn on RudderInput in that
 * mode, with the stick UI shown only for STICK. After that it polls the stored mode every frame
 * and reapplies the inputs only when the mode changes.
 */
using UnityEngine;

namespace SkyWriter.Controls
{
	public class ControlSwitcher : MonoBehaviour 
	{
		private enum STATE
		{
			LIMBO,
			INITIALIZING,
			IDLE,
		}

		private MODE _mode;
		[SerializeField]
		DirectControls _direct;
		[SerializeField]
		RudderInput _rudder;
		[SerializeField]
		GameObject _directUI;
		[SerializeField]
		GameObject _stickUI;
		private STATE _state;
		private bool _go;

		public void Go()
		{
			_go = true;
		}

		private void Update()
		{
			switch(_state)
			{
			case STATE.LIMBO:
				if(_go)
				{
					_go = false;
					_state = STATE.INITIALIZING;
				}
				break;
			case STATE.INITIALIZING:
				_mode = PersistentData.ControlMode;
				SetControl ();
				_state = STATE.IDLE;
				break;
			case STATE.IDLE:
				if(_mode != PersistentData.ControlMode)
				{
					_mode = PersistentData.ControlMode;
					SetControl();
				}
				break;
			default:
				break;
			}
		}

		private void SetControl()
		{
			// A mode not listed here leaves every input and UI object as it was.
			switch(_mode)
			{
			case MODE.DIRECT:
				_direct.On ();
				_rudder.Off ();
				_directUI.SetActive(true);
				_stickUI.SetActive(false);
				break;
			case MODE.FOLLOW_TOUCH:
				_direct.Off ();
				_rudder.Mode = RudderInput.MODE.FOLLOW_TOUCH;
				_rudder.On ();
				_directUI.SetActive(false);
				_stickUI.SetActive(false);
				break;
			case MODE.STICK:
				_direct.Off ();
				_rudder.Mode = RudderInput.MODE.STICK;
				_rudder.On ();
				_directUI.SetActive(false);
				_stickUI.SetActive(true);
				break;
			}
		}
	}
}
