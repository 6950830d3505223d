/*
 * While in ON, polls each frame: the left button or left arrow turns left, otherwise the right
 * button or right arrow turns right, otherwise turning stops, so left wins when both are held. On
 * and Off only set flags that Update consumes, so a switch takes effect on the next frame.
 */
using UnityEngine;
using Ixrito.UI;

namespace SkyWriter.Controls
{
	public class DirectControls : MonoBehaviour
	{
		private enum STATE
		{
			LIMBO,
			OFF,
			ON,
		}

		[SerializeField]
		PlaneControl _control;
		[SerializeField]
		Ixrito.UI.Touch _leftButton;
		[SerializeField]
		Ixrito.UI.Touch _rightButton;
		private bool _on;
		private bool _off;
		private STATE _state;

		public void On()
		{
			_on = true;
			// Clearing the opposite flag means the last call made before Update wins.
			_off = false;
		}

		public void Off()
		{
			_off = true;
			_on = false;
		}

		private void Update()
		{
			switch(_state)
			{
			case STATE.LIMBO:
				_state = STATE.OFF;
				break;
			case STATE.OFF:
				if(_on)
				{
					_on = false;
					_state = STATE.ON;
				}
				break;
			case STATE.ON:
				if(_off)
				{
					_off = false;
					_state = STATE.OFF;
				}
				else
				{
					if(_leftButton.IsDown() || Input.GetKey(KeyCode.LeftArrow))
					{
						_control.TurnLeft();
					}
					else if(_rightButton.IsDown() || Input.GetKey(KeyCode.RightArrow))
					{
						_control.TurnRight();
					}
					else
					{
						_control.StopTurning();
					}
				}
				break;
			}
		}
	}
}
