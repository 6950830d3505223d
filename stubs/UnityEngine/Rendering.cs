// Stand-in for the Unity engine's rendering types: renderers, materials, text, textures, sprites and GL (nothing is drawn).
using System;
using System.Collections.Generic;
using StbImageSharp;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        [NonSerialized] bool _ownMaterial;

        public Material material
        {
            get
            {
                if( !_ownMaterial && sharedMaterial != null )
                {
                    sharedMaterial = Object.Instantiate( sharedMaterial );
                    _ownMaterial = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; _ownMaterial = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> _positions = new List<Vector3>();
        public int positionCount
        {
            get { return _positions.Count; }
            set { while( _positions.Count < value ) _positions.Add( Vector3.zero ); _positions.RemoveRange( value, _positions.Count - value ); }
        }
        public void SetPosition( int index, Vector3 position ) { _positions[index] = position; }
        public Vector3 GetPosition( int index ) { return _positions[index]; }
    }

    public class Shader : Object { }

    public class Material : Object
    {
        public Texture mainTexture;
        /// <summary>
        /// The shader is ignored, and passCount and SetPass always report a single pass whatever
        /// shader Unity would use.
        /// </summary>
        public Material( Shader shader ) { }
        Material() { }
        public int passCount { get { return 1; } }
        public bool SetPass( int pass ) { return pass == 0; }
    }

    public class Font : Object
    {
        public Material material;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public float characterSize = 1f;
        public float lineSpacing = 1f;
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color32[] _pixels;

        public Texture2D( int width, int height )
        {
            this.width = width;
            this.height = height;
            _pixels = new Color32[width * height];
        }

        Texture2D() { }

        public Color32[] GetPixels32() { return (Color32[])_pixels.Clone(); }
        /// <summary>
        /// Out-of-range coordinates are always clamped, whereas Unity follows the texture's wrap
        /// mode.
        /// </summary>
        public Color GetPixel( int x, int y ) { return _pixels[Math.Clamp( y, 0, height - 1 ) * width + Math.Clamp( x, 0, width - 1 )]; }
        public void SetPixels32( Color32[] colors ) { _pixels = (Color32[])colors.Clone(); }
        /// <summary>
        /// Apply and ReadPixels do nothing here; Unity's ReadPixels copies pixels from the active
        /// render target.
        /// </summary>
        public void Apply() { }
        public void ReadPixels( Rect source, int destX, int destY ) { }

        public bool LoadImage( byte[] data )
        {
            ImageResult image = ImageResult.FromMemory( data, ColorComponents.RedGreenBlueAlpha );
            width = image.Width;
            height = image.Height;
            _pixels = new Color32[width * height];
            for( int y = 0; y < height; ++y )
                for( int x = 0; x < width; ++x )
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    _pixels[y * width + x] = new Color32( image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3] );
                }
            // Whenever it returns, it returns true, while Unity returns false for data it cannot
            // decode.
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create( Texture2D texture, Rect rect, Vector2 pivot )
        {
            // The rect and pivot are ignored, so the sprite always covers the whole texture.
            return new Sprite { texture = texture, name = texture.name };
        }
    }

    public static class GL
    {
        public const int QUADS = 7;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadProjectionMatrix( Matrix4x4 mat ) { }
        static Color _color = UnityEngine.Color.white;
        public static void Begin( int mode ) { _color = UnityEngine.Color.white; }
        public static void End() { }
        public static void Vertex3( float x, float y, float z ) { Vertex( new Vector3( x, y, z ) ); }
        /// <summary>
        /// Nothing is drawn; each vertex is only recorded in Host.Drawn with the current color.
        /// </summary>
        public static void Vertex( Vector3 v ) { Host.Drawn.Add( (v, _color) ); }
        public static void TexCoord2( float x, float y ) { }
        public static void Color( Color c ) { _color = c; }
    }

    public class ParticleSystem : Component { }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        [NonSerialized] float _end = -1f;

        public bool isPlaying { get { return Time.time < _end; } }

        public bool Play()
        {
            if( clip == null || !isActiveAndEnabled )
                return false;
            _end = Time.time + clip.length;
            return true;
        }
    }
}
