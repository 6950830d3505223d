// Stand-in for the Unity engine's Camera: projection between screen, viewport and world (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only Skybox and Depth exist here; Unity's enum also has SolidColor (2) and Nothing (4).
    /// </summary>
    public enum CameraClearFlags { Skybox = 1, Depth = 3 }

    public sealed class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        public static Camera current { get; internal set; }

        internal static IEnumerable<Camera> allCameras
        {
            get { return FindObjectsOfType<Camera>().Where( c => c.enabled ); }
        }

        public static Camera main
        {
            get { return allCameras.FirstOrDefault( c => c.gameObject.tag == "MainCamera" ); }
        }

        public float aspect { get { return (float)pixelWidth / pixelHeight; } }
        /// <summary>
        /// Always the full screen in this stub, unlike Unity, where a camera's pixel size follows
        /// its viewport rect or its target texture.
        /// </summary>
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if( !orthographic )
                    return Matrix4x4.Perspective( fieldOfView, aspect, nearClipPlane, farClipPlane );
                float w = orthographicSize * aspect;
                return Matrix4x4.Ortho( -w, w, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane );
            }
        }

        Vector2 HalfExtents( float distance )
        {
            float h = orthographic ? orthographicSize : MathF.Tan( fieldOfView * 0.5f * Mathf.Deg2Rad ) * distance;
            return new Vector2( h * aspect, h );
        }

        public Vector3 ViewportToWorldPoint( Vector3 v )
        {
            Vector2 e = HalfExtents( v.z );
            Vector3 local = new Vector3( (v.x * 2f - 1f) * e.x, (v.y * 2f - 1f) * e.y, v.z );
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint( Vector3 p )
        {
            Vector3 local = Quaternion.Inverse( transform.rotation ) * (p - transform.position);
            Vector2 e = HalfExtents( local.z );
            return new Vector3( (local.x / e.x + 1f) * 0.5f, (local.y / e.y + 1f) * 0.5f, local.z );
        }

        public Vector3 ScreenToWorldPoint( Vector3 s ) { return ViewportToWorldPoint( new Vector3( s.x / pixelWidth, s.y / pixelHeight, s.z ) ); }

        public Vector3 WorldToScreenPoint( Vector3 p )
        {
            Vector3 v = WorldToViewportPoint( p );
            return new Vector3( v.x * pixelWidth, v.y * pixelHeight, v.z );
        }

        public Ray ScreenPointToRay( Vector3 s )
        {
            Vector3 origin = ScreenToWorldPoint( new Vector3( s.x, s.y, nearClipPlane ) );
            Vector3 dir = orthographic ? transform.forward : (origin - transform.position).normalized;
            return new Ray( origin, dir );
        }
    }
}
