/*
 * Go only raises a flag, and the next Update starts play from IDLE. Each later Update shows the
 * next frame once its time has come. DONE has no case, so nothing leads back to IDLE and a Go
 * after the end does nothing.
 */
using UnityEngine;

namespace Ixrito.Graphics.SpriteAnimation
{
    /// <summary>
    /// Shows its sprites once, one every _frameTime seconds, and keeps the last one.
    /// </summary>
    public class SimpleAnimation : MonoBehaviour
    {
        private enum STATE
        {
            IDLE,
            PLAYING,
            DONE
        }

        [SerializeField]
        private SpriteRenderer _renderer;
        [SerializeField]
        private Sprite[] _frames = new Sprite[0];
        [SerializeField]
        private float _frameTime = 0.05f;

        private STATE _state;
        private bool _go;
        private int _frame;
        private float _timeForNextFrame;

        public void Go()
        {
            _go = true;
        }

        public bool IsDone()
        {
            return _state == STATE.DONE;
        }

        private void Update()
        {
            switch (_state)
            {
                case STATE.IDLE:
                    if (_go)
                    {
                        _go = false;
                        // Set to -1 so the first step lands on frame 0; because _timeForNextFrame
                        // is now, frame 0 shows on the next Update.
                        _frame = -1;
                        _timeForNextFrame = Time.timeSinceLevelLoad;
                        _state = STATE.PLAYING;
                    }
                    break;
                case STATE.PLAYING:
                    if (Time.timeSinceLevelLoad >= _timeForNextFrame)
                    {
                        ++_frame;
                        // The step past the end comes one _frameTime after the last frame was
                        // shown, and with no frames it comes on the first check. At most one frame
                        // advances per Update, however long the frame took.
                        if (_frame < _frames.Length)
                        {
                            _renderer.sprite = _frames[_frame];
                            _timeForNextFrame = Time.timeSinceLevelLoad + _frameTime;
                        }
                        else
                        {
                            _state = STATE.DONE;
                        }
                    }
                    break;
            }
        }
    }
}
