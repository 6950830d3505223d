/*
 * Steps a looping frame index through a UVAnimationStrip on level time and exposes the current
 * frame's rectangle in UV; Start picks the first frame and sets the first deadline. Without a
 * strip both methods leave UV unchanged.
 */
using System;
using UnityEngine;

namespace Ixrito.Graphics
{
    public class UVAnimation
    {
        public UV UV;
        public UVAnimationStrip Animation;
        public int CurrentFrame = 0;

        private float _timeForNextFrame = 0;

        public void Start(bool randomStartFrame)
        {
            if (Animation != null)
            {
                _timeForNextFrame = Time.timeSinceLevelLoad + Animation.FrameTime;

                if (randomStartFrame)
                {
                    // The integer overload of Random.Range excludes its upper bound, so the start
                    // frame is 0 to TotalFrames - 1.
                    CurrentFrame = UnityEngine.Random.Range(0, Animation.TotalFrames);
                }
                else
                {
                    CurrentFrame = 0;
                }

                UV = Animation.Frames[CurrentFrame];
            }
        }

        public void Animate()
        {
            if (Animation != null)
            {
                if (Time.timeSinceLevelLoad >= _timeForNextFrame)
                {
                    ++CurrentFrame;

                    if (CurrentFrame >= Animation.TotalFrames)
                    {
                        CurrentFrame = 0;
                    }


                    UV = Animation.Frames[CurrentFrame];

                    // The next deadline counts from now, not from the missed one, so at most one
                    // frame advances per call and a slow frame delays the rest.
                    _timeForNextFrame = Time.timeSinceLevelLoad + Animation.FrameTime;
                }
            }
        }
    }
}
