/*
 * Runs a set of Channels and, while ON, sends their sampled outputs to OnPhase every frame. The
 * first Update restarts all channels so their shifts are applied. Go, Stop and Restart only raise
 * flags, and Update consumes them. Restart also switches the phaser on when it is off.
 */
using UnityEngine;
using System;

namespace Ixrito.Tools.Phaser
{
    public class Phaser : MonoBehaviour
    {
        private enum STATE
        {
            LIMBO,
            OFF,
            ON
        };

        [SerializeField]
        private Channel[] _channels;

        /// <summary>
        /// The same array is passed to every OnPhase call and overwritten on the next frame, so
        /// listeners that need the values later must copy them.
        /// </summary>
        private float[] _phase;

        private STATE _state;

        [SerializeField]
        private bool _go;
        private bool _stop;
        private bool _reset;

        public Action<float[]> OnPhase;
        public bool UnscaledTime;

        public void Go()
        {
            _go = true;
        }

        public void Stop()
        {
            _stop = true;
        }

        public void Restart()
        {
            _reset = true;
        }

        public float GetAngle( int channel )
        {
            return _channels[channel].Angle;
        }

        /// <summary>
        /// Clears all pending requests together. A Go and a Stop raised in the same frame while off
        /// turn the phaser on, and the Stop is lost.
        /// </summary>
        private void ResetEvents()
        {
            _go = false;
            _stop = false;
            _reset = false;
        }

        private void Update()
        {
            switch( _state )
            {
            case STATE.LIMBO:
                RecalculateShift();
                _state = STATE.OFF;
                break;
            case STATE.OFF:
                if( _go )
                {
                    ResetEvents();
                    _state = STATE.ON;
                }
                else if( _reset )
                {
                    ResetEvents();
                    RecalculateShift();
                    _state = STATE.ON;
                }
                break;
            case STATE.ON:
                if( _stop )
                {
                    ResetEvents();
                    _state = STATE.OFF;
                }
                else if( _reset )
                {
                    ResetEvents();
                    RecalculateShift();
                }
                else
                {
                    SetPhase();
                    if( OnPhase!=null && _phase!=null )
                        OnPhase( _phase );
                }
                break;
            }
        }

        private void SetPhase()
        {
            int channels = _channels.Length;
            // The array only grows, so if the channel count shrinks, the extra entries keep stale
            // values.
            if( (_phase==null) || (_phase.Length < channels) )
                _phase = new float[channels];

            int i;
            float delta;
            if( UnscaledTime )
                delta = Time.unscaledDeltaTime;
            else
                delta = Time.deltaTime;
            // Each frame advances at most 0.1 s, so one long frame cannot jump the waves forward.
            if( delta > 0.1f )
                delta = 0.1f;
            for( i = 0; i < channels; ++i )
            {
                // The value is sampled before the angle advances, so the first output after a
                // restart is taken at angle 0.
                _phase[i] = _channels[i].GetPhase();
                _channels[i].SetAngle( delta );
            }
        }

        private void RecalculateShift()
        {
            // Also makes sure the phase array exists, which lets OnPhase fire on the first ON
            // frame.
            int channels = _channels.Length;
            if( (_phase==null) || (_phase.Length < channels) )
                _phase = new float[channels];

            int i;
            for( i = 0; i < channels; ++i )
                _channels[i].Restart();
        }
    }
}
