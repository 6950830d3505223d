/*
 * Turns mouse or touch input into a target heading for a Rudder, in one of two modes. In STICK
 * mode, a virtual joystick in the bottom third of the screen is read through the UI camera, and
 * its hat is drawn toward the pointer. In FOLLOW_TOUCH mode, the pointer is read through the world
 * camera and the target marker is kept on the plane. On and Off only set flags that the Update
 * state machine consumes. UpdateRudder is only called while the state is IDLE or MOVING, so the
 * rudder stops being driven once input is switched off.
 */
using UnityEngine;

namespace SkyWriter.Controls
{
	public class RudderInput : MonoBehaviour 
	{
		public bool Debug;
		
		[SerializeField]
		private LineRenderer _debugLine;

		public enum MODE
		{
			STICK,
            FOLLOW_TOUCH
		}

		public MODE Mode;
		public float DeadZone = 1;
		
		[SerializeField]
		private Camera _uiCamera;
		
        [SerializeField]
        private Camera _worldCamera;

		[SerializeField]
		private Rudder _rudder;

		[SerializeField]
		private GameObject _plane;
		
		[SerializeField]
		private GameObject _targetPos;
		
		[SerializeField]
		private GameObject _stickPos;
		
		[SerializeField]
		private GameObject _hatPos;
	
		public float Radius = 2;
		
		/// <summary>
		/// Each of On and Off clears the other flag, so the latest call wins. Update clears a flag
		/// when it acts on it.
		/// </summary>
		private bool _on;
		private bool _off;
		
		private Vector3 _viewportPos;

		// A state machine
		private enum STATE
		{
			LIMBO,
			OFF,
			IDLE,
			MOVING
		}

		[SerializeField]
		private STATE _state = STATE.LIMBO;
		
		void Update()
		{
			switch (_state)
			{
				case STATE.LIMBO:
				{
					// The first Update only leaves LIMBO, so an On call made before then is
					// handled a frame later.
					_state = STATE.OFF;
				}
				break;

				case STATE.OFF:
				{
					if (_on)
					{
						_on = false;
				        
				        if (Mode == MODE.STICK)
						    _targetPos.transform.position = _stickPos.transform.position;
				        
						// Switching on aligns the marker's rotation with the rudder's current
						// target.
						_targetPos.transform.rotation = Quaternion.Euler(0,0,_rudder.TargetAngle);
						_state = STATE.IDLE;
					}
				}
				break;
				
				case STATE.IDLE:
				{
					if (_off)
					{
						_off = false;
						_state = STATE.OFF;
					}
					else
					{
						Idle();
						_rudder.UpdateRudder();
					}
				}
				break;

				case STATE.MOVING:
				{
					if (_off)
					{
						_off = false;
						_state = STATE.OFF;
					}
					else
					{
						Move();
						_rudder.UpdateRudder();
					}
				}
				break;		
				
			}
		}
		
		void Idle()
		{
			Vector3 mousePos = Vector3.zero;
		    
		    bool valid = false;
		    
			// The mouse is read only in the Windows editor; every other platform reads the first
			// touch.
			if (Application.platform == RuntimePlatform.WindowsEditor)
			{
			    if (Input.GetMouseButton(0))
			    {
			        mousePos = Input.mousePosition;
			        valid = true;
			    }
			}
			else
		    {
                    if (Input.touchCount > 0)
                    {
                        mousePos.x = Input.GetTouch(0).position.x;
                        mousePos.y = Input.GetTouch(0).position.y;
                        valid = true;
                    }
			}
            
            // In STICK mode, a press counts only if it is in the bottom third of the screen.
            // Screen y grows upward from the bottom, so presses above 0.33 of the height are
            // ignored.
            if (valid && (Mode == MODE.STICK) && (mousePos.y > (Screen.height*0.33f)))
            {
                valid = false;
            }
            
            if (valid)
            {
    			// Determine the position of the mouse in world space
                Vector3 pos;
                if (Mode == MODE.STICK)
                {
    			    // z is set to the camera-to-marker depth so that ScreenToWorldPoint lands on
    			    // the marker's plane.
    			    mousePos.z = _targetPos.transform.position.z-_uiCamera.transform.position.z;
    			    pos = _uiCamera.ScreenToWorldPoint(mousePos);
    				
    				// If it's outside the deadzone move!
    				float dist = Vector2.Distance(pos,_stickPos.transform.position);
    				// Moving starts only once the pointer is farther than DeadZone (1 by default)
    				// from the stick centre. The distance is measured in x and y only.
    				if (dist > DeadZone)
    				{
    				    SetStick(pos);
    				    _state = STATE.MOVING;
                    }
                }
                else
                if (Mode == MODE.FOLLOW_TOUCH)
                {
    			    mousePos.z = _targetPos.transform.position.z-_worldCamera.transform.position.z;
    			    pos = _worldCamera.ScreenToWorldPoint(mousePos);
    			    
    			    pos = _plane.transform.position;
    			    _targetPos.transform.position = pos;
    			    
				    _state = STATE.MOVING;
                }
            }
            else
            {
            	// With no input, the FOLLOW_TOUCH marker is kept on the plane.
            	if (Mode == MODE.FOLLOW_TOUCH)
    				_targetPos.transform.position = _plane.transform.position;
    		}
		}

		void Move()
		{
			Vector3 mousePos = Vector3.zero;
			
            if (Mode == MODE.FOLLOW_TOUCH)
				_targetPos.transform.position = _plane.transform.position;
            
			// Release is detected per platform. On release, STICK mode freezes the target at the
			// plane's current heading, the hat recentres, and the state falls back to IDLE.
			if ((Application.platform == RuntimePlatform.WindowsEditor && !Input.GetMouseButton(0)) ||
			    (Application.platform != RuntimePlatform.WindowsEditor && Input.touchCount < 1))
			{
                if (Mode == MODE.STICK)
				    _rudder.SetCurrentToTarget();
				_hatPos.transform.position = _stickPos.transform.position;
				
				_state = STATE.IDLE;

			}
			else
			{
			    if (Application.platform == RuntimePlatform.WindowsEditor)
				    mousePos = Input.mousePosition;
				else
				{
					mousePos.x = Input.GetTouch(0).position.x;
					mousePos.y = Input.GetTouch(0).position.y;
				}
				
				Vector3 pos;
				if (Mode == MODE.STICK)
				{
				    pos = _uiCamera.ScreenToWorldPoint(mousePos);
				}
				else
				{
				    pos = _worldCamera.ScreenToWorldPoint(mousePos);
				}
				
				if (Debug)
				{
					SetFollowLine(pos);
				}
				
				// This gives the heading from the marker to the pointer. Atan2 measures from +x,
				// and subtracting 90 makes 0 point along +y. A pointer straight above gives
				// 90-90=0, and a pointer to the left gives 180-90=90, which the rudder treats as a
				// left turn.
				_rudder.TargetAngle = ToAngle(pos.x-_targetPos.transform.position.x,pos.y-_targetPos.transform.position.y)-90;
				_targetPos.transform.rotation = Quaternion.Euler(0,0,_rudder.TargetAngle);

				if (Mode == MODE.STICK)
                {
                    SetStick(pos);
				}
			}
		}
		
		void SetStick(Vector2 mousePos)
		{
			float dist;
			float angle;
			
			Vector3 pos = _stickPos.transform.position;
			
			// Base it on distance
			dist = Vector2.Distance(mousePos,pos);
			if (dist > Radius)
				dist = Radius;

			// Converts degrees to radians. Negating the sine places the hat at the heading
			// measured from +y toward -x, the same convention used for TargetAngle. For example,
			// with Radius 2 and the pointer 3 away at heading 90, the hat sits 2 units left of the
			// centre.
			angle = (_rudder.TargetAngle/180)*Mathf.PI;
			
			float x = Mathf.Sin(angle)*dist;
			float y = Mathf.Cos(angle)*dist;
			
			pos.x-=x;
			pos.y+=y;
			
			_hatPos.transform.position = pos;
		}

		float ToAngle(float deltaX, float deltaY)
		{
			return Mathf.Atan2(deltaY,deltaX)*180/Mathf.PI;
		}
		
		void SetFollowLine(Vector3 target)
		{
			// The line runs from this object to the pointer, and is drawn only when one is
			// assigned.
			if (_debugLine != null)
			{
				_debugLine.SetPosition(0,transform.position);
				_debugLine.SetPosition(1,target);
			}
		}
		
		/// <summary>
		/// On and Off only latch flags; Update applies them on its next frame.
		/// </summary>
		public void On()
		{
			_on = true;
			_off = false;
		}
		
		public void Off()
		{
			_off = true;
			_on = false;
		}
	}
}
