// Stand-in for the Unity engine's Input: keys, mouse and touches, fed by the Host.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only four key codes exist here, numbered as in Unity, which defines many more.
    /// </summary>
    public enum KeyCode { Escape = 27, RightArrow = 275, LeftArrow = 276, Mouse0 = 323 }

    /// <summary>
    /// Only position exists here, whereas Unity's Touch also carries fingerId, phase, deltaPosition
    /// and more.
    /// </summary>
    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, bool> _pending = new Dictionary<KeyCode, bool>();
        static Touch[] _touches = new Touch[0], _pendingTouches;
        static Vector3 _pendingMouse;

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return _touches.Length; } }
        public static Touch GetTouch( int index ) { return _touches[index]; }
        public static bool GetKey( KeyCode key ) { return _held.Contains( key ); }
        public static bool GetKeyDown( KeyCode key ) { return _down.Contains( key ); }
        public static bool GetMouseButton( int button ) { return GetKey( KeyCode.Mouse0 + button ); }
        public static bool GetMouseButtonDown( int button ) { return GetKeyDown( KeyCode.Mouse0 + button ); }
        public static bool GetMouseButtonUp( int button ) { return _up.Contains( KeyCode.Mouse0 + button ); }

        internal static void SetKey( KeyCode key, bool down ) { _pending[key] = down; }
        internal static void SetMouse( Vector3 position, bool leftButtonDown ) { _pendingMouse = position; _pending[KeyCode.Mouse0] = leftButtonDown; }
        internal static void SetTouches( Touch[] touches ) { _pendingTouches = touches; }

        internal static void Reset()
        {
            _held.Clear(); _down.Clear(); _up.Clear(); _pending.Clear();
            _touches = new Touch[0];
            _pendingTouches = null;
            _pendingMouse = mousePosition = Vector3.zero;
        }

        internal static void BeginFrame()
        {
            _down.Clear(); _up.Clear();
            foreach( var kv in _pending )
            {
                if( kv.Value && _held.Add( kv.Key ) )
                    _down.Add( kv.Key );
                else if( !kv.Value && _held.Remove( kv.Key ) )
                    _up.Add( kv.Key );
            }
            _pending.Clear();
            mousePosition = _pendingMouse;
            if( _pendingTouches != null )
                _touches = _pendingTouches;
            _pendingTouches = null;
        }
    }
}
