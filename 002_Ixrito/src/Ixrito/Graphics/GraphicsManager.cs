namespace Ixrito.Graphics
{
    /// <summary>
    /// The tile atlas shared by the tile and trail renderers, built once on first use: one atlas of
    /// TILES_PER_LINE squared tiles, and one animation strip per atlas row.
    /// </summary>
    public static class GraphicsManager
    {
        private const int TILES_PER_LINE = 8;

        public static UV[][] Atlas { get; private set; }
        public static UVAnimationStrip[] Animation { get; private set; }

        public static bool IsReady()
        {
            if (Atlas == null)
            {
                Atlas = new UV[][] { UVAtlas.GenerateAtlas(TILES_PER_LINE) };
                Animation = new UVAnimationStrip[TILES_PER_LINE];
                for (int i = 0; i < TILES_PER_LINE; ++i)
                {
                    UV[] frames = new UV[TILES_PER_LINE];
                    System.Array.Copy(Atlas[0], i * TILES_PER_LINE, frames, 0, TILES_PER_LINE);
                    Animation[i] = new UVAnimationStrip();
                    Animation[i].SetAnimation(frames);
                }
            }
            return true;
        }
    }
}
