namespace Ixrito.Graphics.TileEngine
{
    /// <summary>
    /// A tile of a TileRenderer grid: an animated UV at a local position.
    /// </summary>
    public class Tile : UVAnimation
    {
        public float X;
        public float Y;
    }
}
