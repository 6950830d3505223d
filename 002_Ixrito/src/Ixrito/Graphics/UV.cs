/*
 * Stores one tile's rectangle in 0 to 1 texture coordinates for a square atlas whose row 0 is at
 * the top.
 */
using UnityEngine;

namespace Ixrito.Graphics
{
    public class UV
    {
        public float Left;
        public float Bottom;
        public float Right;
        public float Top;

        public void Set(int tileX, int tileY, int tilesPerLine)
        {
            
            // With 8 tiles per line uv is 0.125, so tile (2, 1) gets Left 0.25, Right 0.375, Top
            // 0.875 and Bottom 0.75.
            float uv = 1.0f / tilesPerLine;
            Left = (tileX * uv);
            Top = 1.0f - (uv * tileY);
            Right = Left + uv;
            Bottom = Top- uv;
        }

        public void Set(int tileX, int tileY, int tileWidth, int tileHeight, int tilesPerLine)
        {

            float uv = 1.0f / tilesPerLine;
            Left = (tileX * uv);
            Right = Left + uv * tileWidth;
            Top = 1.0f - (uv * tileY);
            Bottom = Top - uv * tileHeight;
        }
        

    }
}
