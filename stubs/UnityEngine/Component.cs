// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour: messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>( bool includeInactive = false ) { return _gameObject.GetComponentInChildren<T>( includeInactive ); }
        public T[] GetComponentsInChildren<T>( bool includeInactive = false ) { return _gameObject.GetComponentsInChildren<T>( includeInactive ); }
        public void SendMessage( string methodName, object value = null ) { _gameObject.SendMessage( methodName, value ); }

        internal virtual void Activate() { }
        internal virtual void Deactivate() { }

        internal virtual void DestroyComponent()
        {
            if( _gameObject._wasActive )
                Deactivate();
            _destroyed = true;
            _gameObject.Components.Remove( this );
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if( _enabled == value )
                    return;
                _enabled = value;
                if( _gameObject != null && _gameObject._wasActive )
                    EnabledChanged();
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; } }
        internal virtual void EnabledChanged() { }
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal bool _awoken;
        internal bool _started;

        public Coroutine StartCoroutine( IEnumerator routine )
        {
            if( !_gameObject.activeInHierarchy )
            {
                Debug.LogError( "Coroutine couldn't be started because the the game object '" + name + "' is inactive!" );
                return null;
            }
            Coroutine c = new Coroutine( this, routine );
            World.Coroutines.Add( c );
            c.Step();
            return c;
        }

        void StopOwn()
        {
            foreach( Coroutine c in World.Coroutines )
                if( c.Owner == this )
                    c.Done = true;
        }

        internal override void Activate()
        {
            if( !_awoken )
            {
                _awoken = true;
                Send( "Awake" );
            }
        }

        internal override void Deactivate() { StopOwn(); }

        internal override void DestroyComponent()
        {
            base.DestroyComponent();
            if( _awoken )
                Send( "OnDestroy" );
            World.Behaviours.Remove( this );
            StopOwn();
        }

        internal bool Send( string message, params object[] args )
        {
            Type type = GetType();
            var key = (type, message, args.Length);
            if( !_methods.TryGetValue( key, out MethodInfo m ) )
            {
                for( Type t = type; m == null && t != typeof( MonoBehaviour ); t = t.BaseType )
                    foreach( MethodInfo mi in t.GetMethods( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
                        if( mi.Name == message && mi.GetParameters().Length == args.Length )
                        {
                            m = mi;
                            break;
                        }
                _methods[key] = m;
            }
            if( m == null )
                return false;
            try
            {
                // The return value is dropped, so a message method returning IEnumerator, such as
                // a coroutine Start, only builds its enumerator and never runs its body here,
                // unlike Unity, which starts it as a coroutine.
                m.Invoke( this, args );
            }
            catch( TargetInvocationException e )
            {
                Debug.LogException( e.InnerException );
            }
            return true;
        }
    }
}
