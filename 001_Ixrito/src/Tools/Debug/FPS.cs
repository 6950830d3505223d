/*
 * Shows the average frame rate on a TextMesh. The average is taken over windows of 101 frames and
 * uses unscaled time, so it ignores Time.timeScale.
 */
using UnityEngine;

namespace Ixrito.Tools.Debug
{
    public class FPS : MonoBehaviour
    {
        [SerializeField]
        private TextMesh _debugText;

        private float _fps;
        private float _frameTime;
        private int _frames;

        private void Update()
        {
            Calc();
        }

        private void Calc()
        {
            _frames++;
            _frameTime += Time.unscaledDeltaTime;

            // The check fires on the 101st frame. For example, 101 frames over 1.68 s gives about
            // 60 FPS.
            if( _frames > 100 )
            {
                _fps = _frames / _frameTime;
                _frames = 0;
                _frameTime = 0.0f;

                if( _debugText != null )
                    _debugText.text = _fps + "FPS";
            }
        }
    }
}
