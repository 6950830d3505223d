// Stand-in for the Unity engine's physics: colliders as world-space boxes, raycasts and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Ray( Vector3 origin, Vector3 direction ) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct Bounds
    {
        public Vector3 min, max;
        public bool Intersects( Bounds b ) { return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        /// <summary>
        /// A collider type without its own override reports a zero-size box at its position, unlike
        /// Unity, which gives the world-space box around the collider's shape.
        /// </summary>
        public virtual Bounds bounds { get { Vector3 p = transform.position; return new Bounds { min = p, max = p }; } }
        internal bool Live { get { return this && enabled && gameObject._live && gameObject.activeInHierarchy; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 h = size * 0.5f;
                Vector3 first = transform.TransformPoint( -h );
                Bounds b = new Bounds { min = first, max = first };
                for( int i = 1; i < 8; ++i )
                {
                    Vector3 p = transform.TransformPoint( new Vector3( (i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z ) );
                    b.min = Vector3.Min( b.min, p );
                    b.max = Vector3.Max( b.max, p );
                }
                return b;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Math.Max( Math.Abs( s.x ), Math.Max( Math.Abs( s.y ), Math.Abs( s.z ) ) );
                Vector3 c = transform.position, e = new Vector3( r, r, r );
                // No center offset exists here, unlike Unity's SphereCollider.
                return new Bounds { min = c - e, max = c + e };
            }
        }
    }

    public class Collision { }

    public static class Physics
    {
        /// <summary>
        /// Shapes are tested by their axis-aligned boxes, and a ray that starts inside one hits it;
        /// Unity tests exact shapes and skips colliders that contain the origin.
        /// </summary>
        public static bool Raycast( Ray ray, float maxDistance, int layerMask )
        {
            foreach( Collider c in Live() )
                if( (layerMask & (1 << c.gameObject.layer)) != 0 && Hit( ray, c.bounds, maxDistance ) )
                    return true;
            return false;
        }

        static Collider[] Live()
        {
            return Object.FindObjectsOfType<Collider>().Where( c => c.Live ).ToArray();
        }

        static bool Hit( Ray ray, Bounds b, float maxDistance )
        {
            float near = 0f, far = maxDistance;
            for( int i = 0; i < 3; ++i )
            {
                float o = ray.origin[i], d = ray.direction[i];
                if( Math.Abs( d ) < 1e-8f )
                {
                    if( o < b.min[i] || o > b.max[i] )
                        return false;
                    continue;
                }
                float t1 = (b.min[i] - o) / d, t2 = (b.max[i] - o) / d;
                near = Math.Max( near, Math.Min( t1, t2 ) );
                far = Math.Min( far, Math.Max( t1, t2 ) );
                if( near > far )
                    return false;
            }
            return true;
        }

        /// <summary>
        /// No Rigidbody is needed here, whereas Unity sends trigger messages only when one collider
        /// of the pair has one.
        /// </summary>
        internal static void CheckTriggers( HashSet<(Collider, Collider)> touching )
        {
            Collider[] all = Live();
            Bounds[] bounds = all.Select( c => c.bounds ).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for( int i = 0; i < all.Length; ++i )
                if( all[i].isTrigger )
                    for( int j = 0; j < all.Length; ++j )
                        if( (!all[j].isTrigger || j > i) && all[i].gameObject != all[j].gameObject && bounds[i].Intersects( bounds[j] ) )
                            now.Add( (all[i], all[j]) );
            foreach( var p in now.Where( p => !touching.Contains( p ) ).ToArray() )
            {
                Send( p.Item1, "OnTriggerEnter", p.Item2 );
                Send( p.Item2, "OnTriggerEnter", p.Item1 );
            }
            foreach( var p in touching.Where( p => !now.Contains( p ) ).ToArray() )
                if( p.Item1.Live && p.Item2.Live )
                {
                    Send( p.Item1, "OnTriggerExit", p.Item2 );
                    Send( p.Item2, "OnTriggerExit", p.Item1 );
                }
            touching.Clear();
            touching.UnionWith( now );
        }

        static void Send( Collider to, string message, Collider other )
        {
            if( to.Live )
                to.gameObject.Send( message, other );
        }
    }
}
