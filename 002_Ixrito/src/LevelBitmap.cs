/*
 * Packs a texture into a one-bit-per-pixel mask, using bit a % 8 of byte a / 8 for pixel a in
 * GetPixels32 order; the bit is clear for pure white, pure green and pure red and set for any
 * other color.
 */
using UnityEngine;

public class LevelBitmap
{
    public string		ID;
    public int			Width, Height;
    public byte []		Bitmap;

    public void SetBitmap( Texture2D texture )
    {
        Color32 [] color32s = texture.GetPixels32();
        Width = texture.width;
        Height = texture.height;
        // Rounds up to whole bytes: a 10 x 3 texture has 30 pixels and needs (30 + 7) / 8 = 4
        // bytes, and pixel 9 lands in byte 1, bit 1.
        Bitmap = new byte[ (texture.width * texture.height + 7) / 8];

        byte bit;
        int xIndex;
        for( int a = 0; a < color32s.Length; ++a )
        {
            xIndex = a / 8;
            bit = (byte)(a % 8);
            if( bit == 0 )
            {
               Bitmap[ xIndex ] = 0;
            }

            Color32 c = color32s[a];
            // Alpha is ignored and only exact channel values match, so (254, 255, 255) sets its
            // bit.
            if((c.r == 255 && c.g == 255 && c.b == 255) || 
               (c.r == 0 && c.g == 255 && c.b == 0) ||
               (c.r == 255 && c.g == 0 && c.b == 0) )
            {
                Bitmap[xIndex] |= (byte)0;
            }
            else
            {
                Bitmap[xIndex] |= (byte)(1 << bit);
            }
        }
    }
}
