// Stand-in for the Unity engine's math types: Vector2, Vector3, Quaternion, Mathf, Matrix4x4, Rect, Color, Color32.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2( float x, float y ) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2( 0, 0 ); } }
        public float magnitude { get { return MathF.Sqrt( x * x + y * y ); } }
        public static Vector2 operator -( Vector2 a, Vector2 b ) { return new Vector2( a.x - b.x, a.y - b.y ); }
        public static implicit operator Vector3( Vector2 v ) { return new Vector3( v.x, v.y, 0 ); }
        public static implicit operator Vector2( Vector3 v ) { return new Vector2( v.x, v.y ); }
        public static float Distance( Vector2 a, Vector2 b ) { return (a - b).magnitude; }
        public override string ToString() { return string.Format( "({0:F1}, {1:F1})", x, y ); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3( float x, float y, float z ) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3( 0, 0, 0 ); } }
        public static Vector3 one { get { return new Vector3( 1, 1, 1 ); } }
        public static Vector3 right { get { return new Vector3( 1, 0, 0 ); } }
        public static Vector3 up { get { return new Vector3( 0, 1, 0 ); } }
        public static Vector3 forward { get { return new Vector3( 0, 0, 1 ); } }

        /// <summary>
        /// Read-only here, whereas Unity's indexer can also be assigned; both throw this exception
        /// for an index other than 0, 1 or 2.
        /// </summary>
        public float this[int i] { get { return i == 0 ? x : i == 1 ? y : i == 2 ? z : throw new IndexOutOfRangeException( "Invalid Vector3 index!" ); } }

        public float magnitude { get { return MathF.Sqrt( x * x + y * y + z * z ); } }
        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

        public static Vector3 operator +( Vector3 a, Vector3 b ) { return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z ); }
        public static Vector3 operator -( Vector3 a, Vector3 b ) { return new Vector3( a.x - b.x, a.y - b.y, a.z - b.z ); }
        public static Vector3 operator -( Vector3 a ) { return new Vector3( -a.x, -a.y, -a.z ); }
        public static Vector3 operator *( Vector3 a, float d ) { return new Vector3( a.x * d, a.y * d, a.z * d ); }
        public static Vector3 operator *( float d, Vector3 a ) { return new Vector3( a.x * d, a.y * d, a.z * d ); }
        public static Vector3 operator /( Vector3 a, float d ) { return new Vector3( a.x / d, a.y / d, a.z / d ); }
        public static bool operator ==( Vector3 a, Vector3 b ) { return (a - b).sqrMagnitude < 1e-10f; }
        public static bool operator !=( Vector3 a, Vector3 b ) { return !(a == b); }
        public override bool Equals( object o ) { return o is Vector3 v && x == v.x && y == v.y && z == v.z; }
        public override int GetHashCode() { return HashCode.Combine( x, y, z ); }
        public override string ToString() { return string.Format( "({0:F1}, {1:F1}, {2:F1})", x, y, z ); }

        public static Vector3 Scale( Vector3 a, Vector3 b ) { return new Vector3( a.x * b.x, a.y * b.y, a.z * b.z ); }
        public static Vector3 Cross( Vector3 a, Vector3 b ) { return new Vector3( a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x ); }
        public static float Distance( Vector3 a, Vector3 b ) { return (a - b).magnitude; }
        public static Vector3 Min( Vector3 a, Vector3 b ) { return new Vector3( Math.Min( a.x, b.x ), Math.Min( a.y, b.y ), Math.Min( a.z, b.z ) ); }
        public static Vector3 Max( Vector3 a, Vector3 b ) { return new Vector3( Math.Max( a.x, b.x ), Math.Max( a.y, b.y ), Math.Max( a.z, b.z ) ); }

        public static Vector3 MoveTowards( Vector3 current, Vector3 target, float maxDelta )
        {
            Vector3 d = target - current;
            float m = d.magnitude;
            return m <= maxDelta || m == 0f ? target : current + d / m * maxDelta;
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion( float x, float y, float z, float w ) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity { get { return new Quaternion( 0, 0, 0, 1 ); } }

        public static Quaternion operator *( Quaternion a, Quaternion b )
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z );
        }

        public static Vector3 operator *( Quaternion q, Vector3 v )
        {
            Vector3 u = new Vector3( q.x, q.y, q.z );
            Vector3 t = 2f * Vector3.Cross( u, v );
            return v + q.w * t + Vector3.Cross( u, t );
        }

        public static bool operator ==( Quaternion a, Quaternion b ) { return Dot( a, b ) > 0.999999f; }
        public static bool operator !=( Quaternion a, Quaternion b ) { return !(a == b); }
        public override bool Equals( object o ) { return o is Quaternion q && x == q.x && y == q.y && z == q.z && w == q.w; }
        public override int GetHashCode() { return HashCode.Combine( x, y, z, w ); }
        public override string ToString() { return string.Format( "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w ); }

        public static float Dot( Quaternion a, Quaternion b ) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }
        public static Quaternion Inverse( Quaternion q ) { return new Quaternion( -q.x, -q.y, -q.z, q.w ); }

        internal Quaternion Normalized()
        {
            float m = MathF.Sqrt( Dot( this, this ) );
            return m < 1e-8f ? identity : new Quaternion( x / m, y / m, z / m, w / m );
        }

        public static Quaternion AngleAxis( float angle, Vector3 axis )
        {
            Vector3 n = axis.normalized;
            float h = angle * Mathf.Deg2Rad * 0.5f, s = MathF.Sin( h );
            return new Quaternion( n.x * s, n.y * s, n.z * s, MathF.Cos( h ) );
        }

        // Unity's order: z first, then x, then y.
        public static Quaternion Euler( float x, float y, float z )
        {
            return AngleAxis( y, Vector3.up ) * AngleAxis( x, Vector3.right ) * AngleAxis( z, Vector3.forward );
        }

        public static Quaternion Euler( Vector3 e ) { return Euler( e.x, e.y, e.z ); }

        public Vector3 eulerAngles
        {
            get
            {
                Quaternion q = Normalized();
                float m12 = 2f * (q.y * q.z - q.w * q.x);
                float sx = -m12;
                float ex, ey, ez;
                if( Math.Abs( sx ) < 0.99999f )
                {
                    ex = MathF.Asin( sx );
                    ey = MathF.Atan2( 2f * (q.x * q.z + q.w * q.y), 1f - 2f * (q.x * q.x + q.y * q.y) );
                    ez = MathF.Atan2( 2f * (q.x * q.y + q.w * q.z), 1f - 2f * (q.x * q.x + q.z * q.z) );
                }
                else
                {
                    ex = MathF.CopySign( MathF.PI / 2f, sx );
                    ey = MathF.Atan2( -2f * (q.x * q.z - q.w * q.y), 1f - 2f * (q.y * q.y + q.z * q.z) );
                    ez = 0f;
                }
                return new Vector3( Wrap( ex * Mathf.Rad2Deg ), Wrap( ey * Mathf.Rad2Deg ), Wrap( ez * Mathf.Rad2Deg ) );
            }
        }

        static float Wrap( float a )
        {
            a %= 360f;
            if( a < 0f )
                a += 360f;
            return a >= 360f || a == 0f ? 0f : a;
        }
    }

    public struct Matrix4x4
    {
        public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

        public static Matrix4x4 Ortho( float left, float right, float bottom, float top, float near, float far )
        {
            return new Matrix4x4
            {
                m00 = 2f / (right - left), m03 = -(right + left) / (right - left),
                m11 = 2f / (top - bottom), m13 = -(top + bottom) / (top - bottom),
                m22 = -2f / (far - near), m23 = -(far + near) / (far - near), m33 = 1f
            };
        }

        public static Matrix4x4 Perspective( float fov, float aspect, float near, float far )
        {
            float f = 1f / MathF.Tan( fov * Mathf.Deg2Rad / 2f );
            return new Matrix4x4
            {
                m00 = f / aspect, m11 = f,
                m22 = -(far + near) / (far - near), m23 = -2f * far * near / (far - near), m32 = -1f
            };
        }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect( float x, float y, float width, float height ) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;

        public static float Sin( float f ) { return MathF.Sin( f ); }
        public static float Cos( float f ) { return MathF.Cos( f ); }
        public static float Atan2( float y, float x ) { return MathF.Atan2( y, x ); }
        public static float Abs( float f ) { return Math.Abs( f ); }
        public static int FloorToInt( float f ) { return (int)MathF.Floor( f ); }
        public static int RoundToInt( float f ) { return (int)MathF.Round( f ); }
        public static float Clamp01( float v ) { return v < 0f ? 0f : v > 1f ? 1f : v; }
        public static float Lerp( float a, float b, float t ) { return a + (b - a) * Clamp01( t ); }

        public static float DeltaAngle( float current, float target )
        {
            float d = (target - current) % 360f;
            if( d < 0f )
                d += 360f;
            return d > 180f ? d - 360f : d;
        }

        public static float MoveTowards( float current, float target, float maxDelta )
        {
            // When target - current is NaN, the comparison is false and Math.Sign throws
            // ArithmeticException, whereas Unity's Mathf.Sign gives -1 for NaN and never throws.
            return Math.Abs( target - current ) <= maxDelta ? target : current + Math.Sign( target - current ) * maxDelta;
        }

    }

    public struct Color
    {
        public float r, g, b, a;
        public Color( float r, float g, float b, float a ) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color( 1, 1, 1, 1 ); } }
        public static Color red { get { return new Color( 1, 0, 0, 1 ); } }
        public static Color green { get { return new Color( 0, 1, 0, 1 ); } }
        public static Color yellow { get { return new Color( 1, 0.92156863f, 0.015686275f, 1 ); } }
        /// <summary>
        /// Components are compared exactly here, whereas Unity's == is approximate and counts two
        /// colors as equal when their squared difference as four-vectors is below about 1e-10.
        /// </summary>
        public static bool operator ==( Color x, Color y ) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
        public static bool operator !=( Color x, Color y ) { return !(x == y); }
        public override bool Equals( object o ) { return o is Color c && this == c; }
        public override int GetHashCode() { return HashCode.Combine( r, g, b, a ); }
        public static implicit operator Color( Color32 c ) { return new Color( c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f ); }
        public override string ToString() { return string.Format( "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a ); }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32( byte r, byte g, byte b, byte a ) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }
}
