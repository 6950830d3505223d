/*
 * Keeps a heading angle in degrees, driven by steering commands. TurnLeft, TurnRight and
 * StopTurning only set a direction. Each Update then accelerates TurnSpeed toward that side,
 * applies drag when no direction is held or ConstantDrag is on, and adds TurnSpeed to Angle. Left
 * turns use positive speed and right turns negative. This class never moves its transform; it only
 * updates Angle.
 */
using UnityEngine;

namespace SkyWriter.Controls
{
	public class PlaneControl : MonoBehaviour 
	{
		public float MaxTurnSpeed = 100;
		public float AccelerationSpeed = 1;
		public float DecellerationSpeed = 1;

		public float Angle = 0;
		public float TurnSpeed = 0;

		enum DIRECTION
		{
			NONE,
			LEFT,
			RIGHT
		}

		public bool ConstantDrag = false;

		[SerializeField]
		private DIRECTION _direction = DIRECTION.NONE;

		public void TurnLeft()
		{
			_direction = DIRECTION.LEFT;
		}

		public void TurnRight()
		{
			_direction = DIRECTION.RIGHT;
		}

		public void StopTurning()
		{
			_direction = DIRECTION.NONE;
		}

		void IncreaseTurnSpeed(DIRECTION direction)
		{
			if (direction == DIRECTION.LEFT)
				TurnSpeed += AccelerationSpeed * Time.deltaTime;
			else
				TurnSpeed -= AccelerationSpeed * Time.deltaTime;
			
			// TurnSpeed is clamped to the range -MaxTurnSpeed to +MaxTurnSpeed.
			if (TurnSpeed > MaxTurnSpeed)
				TurnSpeed = MaxTurnSpeed;
			
			if (TurnSpeed < -MaxTurnSpeed)
				TurnSpeed = -MaxTurnSpeed;
		}

		void DecreaseTurnSpeed()
		{
			// Drag steps TurnSpeed toward zero by a whole step, so it can pass zero slightly, and
			// the next frame steps it back the other way.
			if (TurnSpeed > 0)
				TurnSpeed -= DecellerationSpeed * Time.deltaTime;
			else
			if (TurnSpeed < 0)
				TurnSpeed += DecellerationSpeed * Time.deltaTime;
		}

		void Turn()
		{
			Angle += TurnSpeed * Time.deltaTime;
			
			// Wraps at most once per frame, which keeps Angle within 0..360 while a single frame
			// turns less than 360 degrees.
			if (Angle > 360)
				Angle -= 360;

			if (Angle < 0)
				Angle += 360;
		}

		void Left()
		{
			Angle += TurnSpeed * Time.deltaTime;
				
			if (Angle > 360)
				Angle -= 360;
		}

		void Right()
		{
			Angle += TurnSpeed * Time.deltaTime;
				
			if (Angle < 0)
				Angle += 360;

			_direction = DIRECTION.RIGHT;
		}	

		void Update()
		{
		    switch (_direction)
		    {
		        case DIRECTION.LEFT:
		            {
		                IncreaseTurnSpeed(DIRECTION.LEFT);      
		            }
		            break;
		            
		        case DIRECTION.RIGHT:
		            {
		                IncreaseTurnSpeed(DIRECTION.RIGHT);
		            }
		            break;
		    }

		    // Drag also runs while turning when ConstantDrag is set. With AccelerationSpeed equal
		    // to DecellerationSpeed (both 1 by default), a held turn gains A*dt and loses it again
		    // in the same frame, so TurnSpeed stays at 0.
		    if (ConstantDrag || (_direction == DIRECTION.NONE))
		    {
		        DecreaseTurnSpeed();   
		    }

		    Turn();
		}

	}
}
