/*
 * Produces one sine output, Amplitude * sin(angle + shift) + Offset. The angle grows by Frequency
 * times each frame's delta, which is radians per second because Sin takes radians. For example,
 * Amplitude 2, Offset 1, Shift 90 and angle 0 give 3.
 */
using UnityEngine;

namespace Ixrito.Tools.Phaser
{
    [System.Serializable]
    public class Channel
    {
        public float Amplitude;
        public float Offset;
        public float Frequency;
        public float Shift;

        private float _shift;
        private float _angle;

        public float Angle { get{ return _angle; } }

        public void Restart()
        {
            // Shift is given in degrees and converted to radians. Changes to it take effect only
            // at the next Restart.
            _shift = Shift * Mathf.Deg2Rad;
            _angle = 0.0f;
        }

        public void SetAngle( float deltaTime )
        {
            _angle += deltaTime*Frequency;
        }

        public float GetPhase()
        {
            return (Mathf.Sin( _angle + _shift )*Amplitude + Offset);
        }
    }
}
