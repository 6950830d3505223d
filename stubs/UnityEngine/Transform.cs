// Stand-in for the Unity engine's Transform: the hierarchy with local and world position, rotation and scale.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component
    {
        internal Vector3 _localPosition;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;
        internal Transform _parent;
        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value.Normalized(); } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { _localRotation = Quaternion.Euler( value ); } }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint( _localPosition ); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint( value ); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = (_parent == null ? value : Quaternion.Inverse( _parent.rotation ) * value).Normalized(); }
        }

        /// <summary>
        /// Read-only here, unlike Unity, where eulerAngles can also be set.
        /// </summary>
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

        public Vector3 lossyScale
        {
            // Only scales are multiplied and parent rotation is ignored, whereas Unity's
            // lossyScale accounts for it.
            get { return _parent == null ? _localScale : Vector3.Scale( _parent.lossyScale, _localScale ); }
        }

        /// <summary>
        /// Read-only here, unlike Unity, where setting forward rotates the transform.
        /// </summary>
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Transform parent { get { return _parent; } set { SetParent( value, true ); } }

        public void SetParent( Transform p, bool worldPositionStays )
        {
            if( p == _parent )
                return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            _parent?.Children.Remove( this );
            _parent = p;
            p?.Children.Add( this );
            if( worldPositionStays )
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                _localScale = new Vector3( Div( scale.x, ps.x ), Div( scale.y, ps.y ), Div( scale.z, ps.z ) );
            }
            if( p != null && p.gameObject._live && !gameObject._live && !_destroyed )
                gameObject.Register();
            else if( p != null && !p.gameObject._live && gameObject._live )
                gameObject.MakeAsset();
            gameObject.RefreshActive();
        }

        static float Div( float a, float b ) { return b == 0f ? 0f : a / b; }

        public Transform Find( string n )
        {
            Transform t = this;
            foreach( string part in n.Split( '/' ) )
            {
                t = t.Children.Find( c => c.name == part );
                if( t == null )
                    return null;
            }
            return t;
        }

        public Vector3 TransformPoint( Vector3 p )
        {
            Vector3 local = _localPosition + _localRotation * Vector3.Scale( _localScale, p );
            return _parent == null ? local : _parent.TransformPoint( local );
        }

        public Vector3 InverseTransformPoint( Vector3 p )
        {
            if( _parent != null )
                p = _parent.InverseTransformPoint( p );
            Vector3 v = Quaternion.Inverse( _localRotation ) * (p - _localPosition);
            return new Vector3( Div( v.x, _localScale.x ), Div( v.y, _localScale.y ), Div( v.z, _localScale.z ) );
        }

        public Vector3 TransformDirection( Vector3 d ) { return rotation * d; }

        public void Translate( Vector3 translation ) { Translate( translation, Space.Self ); }

        public void Translate( Vector3 translation, Space relativeTo )
        {
            position += relativeTo == Space.World ? translation : TransformDirection( translation );
        }

        public void Translate( float x, float y, float z, Space relativeTo ) { Translate( new Vector3( x, y, z ), relativeTo ); }

        public void Rotate( Vector3 eulers, Space relativeTo )
        {
            Quaternion q = Quaternion.Euler( eulers );
            if( relativeTo == Space.Self )
                localRotation = _localRotation * q;
            else
                rotation = q * rotation;
        }

        public void Rotate( float x, float y, float z, Space relativeTo ) { Rotate( new Vector3( x, y, z ), relativeTo ); }
    }
}
