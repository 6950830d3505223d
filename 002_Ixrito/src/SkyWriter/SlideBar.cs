/*
 * A four-state slider driven by the Toggle and Retract flags. Update reads them once and clears
 * them at its end. Start records the closed position, so wherever the transform sits then becomes
 * home. Each frame, MoveTowards moves the drawer at most _speed times the frame time toward the
 * current target.
 */
using UnityEngine;

namespace SkyWriter
{
	/// <summary>
	/// A drawer that slides from where it is placed to that place plus _openOffset and back.
	/// </summary>
	public class SlideBar : MonoBehaviour
	{
		enum STATE
		{
			CLOSED,
			OPENING,
			OPEN,
			CLOSING
		}

		[SerializeField] Vector3 _openOffset = new Vector3(0f, -2f, 0f);
		[SerializeField] float _speed = 10f;

		STATE _state;
		Vector3 _closedPos;
		bool _toggle;
		bool _retract;

		void Start()
		{
			_closedPos = transform.localPosition;
		}

		public void Toggle()
		{
			_toggle = true;
		}

		public void Retract()
		{
			_retract = true;
		}

		void Update()
		{
			switch (_state)
			{
				case STATE.CLOSED:
					if (_toggle)
					{
						_state = STATE.OPENING;
					}
					break;
				case STATE.OPENING:
				case STATE.OPEN:
					// Toggle or Retract reverses a drawer that is opening or open. Retract has no
					// effect while the drawer is closed or closing.
					if (_toggle || _retract)
					{
						_state = STATE.CLOSING;
					}
					else if (Slide(_closedPos + _openOffset))
					{
						_state = STATE.OPEN;
					}
					break;
				case STATE.CLOSING:
					if (_toggle)
					{
						_state = STATE.OPENING;
					}
					else if (Slide(_closedPos))
					{
						_state = STATE.CLOSED;
					}
					break;
			}
			// A request that did not change the state is dropped, so a Retract while closed is not
			// remembered.
			_toggle = _retract = false;
		}

		bool Slide(Vector3 target)
		{
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, _speed * Time.deltaTime);
			// MoveTowards lands exactly on the target once it is within one step, so this equality
			// ends the slide.
			return transform.localPosition == target;
		}
	}
}
