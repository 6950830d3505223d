/*
 * Links a Phaser to this transform. Each phase event writes the first three channel values into
 * the local rotation, position or scale, depending on the chosen mode, and then forwards that
 * vector through OnPhase. Stop and Restart are passed straight to the Phaser.
 */
using UnityEngine;
using System;

namespace Ixrito.Tools.Motion
{
    public class TransformPhaser : MonoBehaviour
    {
        private enum MODE
        {
            ROTATION,
            MOVE,
            SCALE
        };

        [SerializeField]
        private Tools.Phaser.Phaser _phaser;

        [SerializeField]
        private MODE _mode;

        private Vector3 _phase = Vector3.zero;

        public Action<Vector3> OnPhase;

        public void Stop()
        {
            _phaser.Stop();
        }

        public void Restart()
        {
            _phaser.Restart();
        }

        public float AngleX
        {
            // Returns the accumulated angle of channel 0 of the Phaser. The shift is not included.
            get{ return _phaser.GetAngle( 0 ); }
        }

        public float AngleY
        {
            get{ return _phaser.GetAngle( 1 ); }
        }

        public float AngleZ
        {
            get{ return _phaser.GetAngle( 2 ); }
        }

        private void Start()
        {
            // The handler is added here and removed in OnDestroy, so the Phaser does not call into
            // a destroyed component.
            _phaser.OnPhase += DoPhase;
        }

        private void OnDestroy()
        {
            _phaser.OnPhase -= DoPhase;
        }

        private void DoPhase( float[] phase )
        {
            // The Phaser needs at least three channels, because indices 0–2 are read on every
            // event.
            _phase.x = phase[0];
            _phase.y = phase[1];
            _phase.z = phase[2];

            if( _mode == MODE.ROTATION )
                transform.localEulerAngles = _phase;
            else if( _mode == MODE.MOVE )
                transform.localPosition = _phase;
            else if( _mode == MODE.SCALE )
                transform.localScale = _phase;

            if( OnPhase != null )
                OnPhase( _phase );
        }
    }
}
