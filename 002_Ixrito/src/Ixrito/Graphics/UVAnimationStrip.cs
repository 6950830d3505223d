/*
 * Holds frame rectangles and seconds per frame; SetAnimation keeps TotalFrames equal to the array
 * length.
 */
using UnityEngine;

namespace Ixrito.Graphics
{
    public class UVAnimationStrip
    {
        public UV[] Frames;
        public int TotalFrames = 0;
        public float FrameTime = 0.1f;

        public void SetAnimation(UV[] frames)
        {
            Frames = frames;
            TotalFrames = Frames.Length;
        }
    }
}
