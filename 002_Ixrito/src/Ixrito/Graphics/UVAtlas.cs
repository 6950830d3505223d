/*
 * Builds tilesPerLine squared tile rectangles in row-major order from the top; with 4 per line,
 * index 6 is column 2, row 1.
 */
using UnityEngine;

namespace Ixrito.Graphics
{
    public class UVAtlas
    {
        public static UV[] GenerateAtlas(int tilesPerLine)
        {
            UV[] atlas;
            int total = tilesPerLine * tilesPerLine;

            atlas = new UV[total];

            for (int i = 0; i < total; ++i)
            {
                atlas[i] = new UV();
                atlas[i].Set(i % tilesPerLine, i / tilesPerLine, tilesPerLine);
            }

            return atlas;
        }
    }
}
