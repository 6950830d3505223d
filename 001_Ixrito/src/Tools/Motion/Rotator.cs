/*
 * Spins its transform around its local axes at Speed degrees per second while ON. Go, Stop and
 * ResetAngle raise flags that Update consumes. A reset sets the local Euler angles to
 * StartRotation in either state and keeps the current state.
 */
using UnityEngine;

namespace Ixrito.Tools.Motion
{
    public class Rotator : MonoBehaviour
    {
        private enum STATE
        {
            OFF,
            ON
        };

        public Vector3 Speed = Vector3.zero;

        public Vector3 StartRotation = Vector3.zero;

        /// <summary>
        /// Starts as OFF, the enum default.
        /// </summary>
        private STATE _state;

        [SerializeField]
        private bool _go;
        private bool _stop;
        private bool _reset;

        public bool UnscaledTime;

        public void Go()
        {
            _go = true;
        }

        public void Stop()
        {
            _stop = true;
        }

        public void ResetAngle()
        {
            _reset = true;
        }

        private void Update()
        {
            switch( _state )
            {
            case STATE.OFF:
                if( _go )
                {
                    _go = false;
                    // Clears any Stop raised while off, so it does not end the run that is just
                    // starting.
                    _stop = false;
                    _state = STATE.ON;
                }
                else if( _reset )
                {
                    _reset = false;
                    transform.localEulerAngles = StartRotation;
                }
                break;
            case STATE.ON:
                if( _stop )
                {
                    _stop = false;
                    _go = false;
                    _state = STATE.OFF;
                }
                else if( _reset )
                {
                    // A reset while on uses up that frame, and no rotation is applied.
                    _reset = false;
                    transform.localEulerAngles = StartRotation;
                }
                else
                {
                    float deltaTime;
                    if( UnscaledTime )
                        deltaTime = Time.unscaledDeltaTime;
                    else
                        deltaTime = Time.deltaTime;
                    // A frame time of 1 s or more is replaced by 0.1 s. Smaller spikes, such as
                    // 0.5 s, pass through unchanged.
                    if( deltaTime >= 1.0f )
                        deltaTime = 0.1f;
                    transform.Rotate( Speed*deltaTime, Space.Self );
                }
                break;
            }
        }
    }
}
