/*
 * Steers a PlaneControl toward TargetAngle. Each UpdateRudder call advances a small state machine.
 * The first two calls only step from limbo to idle to moving. From then on, each call compares the
 * plane's Angle with the target and issues a left, right or stop command.
 */
using UnityEngine;

namespace SkyWriter.Controls
{
    public class Rudder : MonoBehaviour 
    {	
        [SerializeField]
        private PlaneControl _control;
        private enum STATE
        {
            LIMBO,
            IDLE,
            MOVING
        }

        private STATE _state = STATE.LIMBO;
        public float TargetAngle = 0;

        public void UpdateRudder()
        {
            switch (_state)
            {
                case STATE.LIMBO:
                    {
                        _state = STATE.IDLE;
                    }
                    break;

                case STATE.IDLE:
                    {
                        _state = STATE.MOVING;
                    }
                    break;

                case STATE.MOVING:
                    {
                        // DeltaAngle returns the signed shortest difference, in the range
                        // -180..180. A plane at 350 with a target of 10 gets +20, so it turns
                        // left, which raises the angle.
                        float a = Mathf.DeltaAngle(_control.Angle,TargetAngle);
                        // Within 2 degrees either side counts as on target and stops turning.
                        // TurnSpeed then only decays through PlaneControl's drag.
                        if (a < -2)
                        {
                            _control.TurnRight();
                        }
                        else
                        if (a > 2)
                        {
                            _control.TurnLeft();
                        }
                        else
                        {
                            _control.StopTurning();
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// Freezes the target at the plane's current heading.
        /// </summary>
        public void SetCurrentToTarget()
        {
            TargetAngle = _control.Angle;
        }

    }
}
