/*
 * Runs a ready, active, cooling-down cycle for a timed ability. Init, ReInitialize, Go and Abort
 * only raise flags, and Update consumes them with at most one state change per frame. SetState
 * copies the state into the public Ready, Active and CoolingDown fields and then fires OnReady,
 * OnStart or OnStop. Nothing happens until Init or ReInitialize is called, because LIMBO waits for
 * that flag. Deadlines are measured with Time.timeSinceLevelLoad.
 */
using UnityEngine;
using System;

namespace Ixrito.Core.Timers
{
    public class CooldownTimer : MonoBehaviour
    {
        private enum STATE
        {
            LIMBO,
            IDLE,
            ACTIVE,
            COOLING_DOWN
        }

        /// <summary>
        /// Starts as LIMBO, the enum default.
        /// </summary>
        STATE _state;

        /// <summary>
        /// These defaults are used when ReInitialize is called without a prior Init.
        /// </summary>
        private float _activeTime = 4.0f;
        private float _cooldownTime = 5.0f;

        private float _timeToRevert;

        private float _timeToUnFreeze;

        private bool _initialize = false;

        private bool _go = false;

        private bool _abort = false;

        public bool Ready = false;
        public bool Active = false;
        public bool CoolingDown = false;

        public Action OnReady;
        public Action OnStart;
        public Action OnStop;

        /// <summary>
        /// Also sends a running or cooling timer straight back to IDLE on the next Update.
        /// </summary>
        public void Init( float activeTime, float cooldownTime )
        {
            _activeTime = activeTime;
            _cooldownTime = cooldownTime;
            _initialize = true;
        }

        public void ReInitialize()
        {
            _initialize = true;
        }

        public void Go()
        {
            _go = true;
        }

        public void Abort()
        {
            _abort = true;
        }

        private void Update()
        {
            switch( _state )
            {
            case STATE.LIMBO:
                if( _initialize )
                {
                    _initialize = false;
                    SetState( STATE.IDLE );
                }
                break;
            case STATE.IDLE:
                if( _initialize )
                {
                    _initialize = false;
                    _go = false;
                    // Re-entering IDLE fires OnReady again, even though the timer was already
                    // ready.
                    SetState( STATE.IDLE );
                }
                else if( _go )
                {
                    _go = false;
                    // An Abort from before this activation does not end it.
                    _abort = false;
                    // Go at t = 10 with activeTime 4 stays active until t = 14. With cooldownTime
                    // 5 it is ready again at t = 19.
                    _timeToRevert = Time.timeSinceLevelLoad + _activeTime;
                    SetState( STATE.ACTIVE );
                }
                break;
            case STATE.ACTIVE:
                if( _initialize )
                {
                    _initialize = false;
                    _go = false;
                    SetState( STATE.IDLE );
                }
                else if( _abort || (Time.timeSinceLevelLoad >= _timeToRevert) )
                {
                    _abort = false;
                    _timeToUnFreeze = Time.timeSinceLevelLoad + _cooldownTime;
                    SetState( STATE.COOLING_DOWN );
                }
                break;
            case STATE.COOLING_DOWN:
                // An Init during cooldown skips the remaining wait. A Go raised while active or
                // cooling survives until here and is discarded, so it never starts a new run.
                if( _initialize || (Time.timeSinceLevelLoad >= _timeToUnFreeze) )
                {
                    _initialize = false;
                    _go = false;
                    SetState( STATE.IDLE );
                }
                break;
            }
        }

        /// <summary>
        /// The flags are set before the callback, so handlers see the new state's flags.
        /// </summary>
        private void SetState( STATE newState )
        {
            switch( newState )
            {
            case STATE.LIMBO:
                Ready = false;
                Active = false;
                CoolingDown = false;
                break;
            case STATE.IDLE:
                Ready = true;
                Active = false;
                CoolingDown = false;
                if( OnReady != null )
                    OnReady();
                break;
            case STATE.ACTIVE:
                Ready = false;
                Active = true;
                CoolingDown = false;
                if( OnStart != null )
                    OnStart();
                break;
            case STATE.COOLING_DOWN:
                Ready = false;
                Active = false;
                CoolingDown = true;
                if( OnStop != null )
                    OnStop();
                break;
            }
            _state = newState;
        }
    }
}
