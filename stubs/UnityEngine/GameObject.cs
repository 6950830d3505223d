// Stand-in for the Unity engine's GameObject: components, active state, layers, tags and Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _live;
        internal bool _wasActive;
        readonly Transform _transform;

        public int layer;
        /// <summary>
        /// Any string can be assigned here, whereas Unity throws a UnityException when the tag is
        /// not defined in the tag manager.
        /// </summary>
        public string tag = "Untagged";

        public GameObject( string name ) : this( name, true ) { }

        internal GameObject( string name, bool register )
        {
            this.name = name;
            _transform = new Transform();
            _transform._gameObject = this;
            Components.Add( _transform );
            if( register )
            {
                Register();
                RefreshActive();
            }
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy { get { return _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive( bool value )
        {
            if( _activeSelf == value )
                return;
            _activeSelf = value;
            RefreshActive();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent( typeof( T ) ); }

        public Component AddComponent( Type type )
        {
            Component c = (Component)Activator.CreateInstance( type, true );
            c._gameObject = this;
            Components.Add( c );
            if( _live && c is MonoBehaviour b )
                World.Behaviours.Add( b );
            if( _wasActive )
                c.Activate();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent( typeof( T ) ); }
        public Component GetComponent( Type type ) { return Components.FirstOrDefault( c => type.IsInstanceOfType( c ) ); }
        public T[] GetComponents<T>() { return Components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>( bool includeInactive = false )
        {
            T[] all = GetComponentsInChildren<T>( includeInactive );
            return all.Length > 0 ? all[0] : default( T );
        }

        public T[] GetComponentsInChildren<T>( bool includeInactive = false )
        {
            var list = new List<T>();
            Collect( this, includeInactive, list );
            return list.ToArray();
        }

        static void Collect<T>( GameObject go, bool includeInactive, List<T> list )
        {
            if( !includeInactive && !go.activeInHierarchy )
                return;
            list.AddRange( go.Components.OfType<T>() );
            foreach( Transform child in go._transform.Children )
                Collect( child.gameObject, includeInactive, list );
        }

        public void SendMessage( string methodName, object value = null )
        {
            if( !(value == null ? Send( methodName ) : Send( methodName, value )) )
                Debug.LogError( "SendMessage " + methodName + " has no receiver!" );
        }

        internal bool Send( string message, params object[] args )
        {
            bool received = false;
            foreach( MonoBehaviour b in GetComponents<MonoBehaviour>() )
                received |= b.Send( message, args );
            return received;
        }

        public static GameObject Find( string name )
        {
            // Only the object's own name is compared, so a name containing '/' matches literally,
            // whereas Unity reads '/' as a path through the hierarchy; inactive objects are
            // skipped, as in Unity.
            return World.Objects.FirstOrDefault( g => g.name == name && g.activeInHierarchy );
        }

        internal void Register()
        {
            if( _live )
                return;
            _live = true;
            World.Objects.Add( this );
            foreach( Component c in Components )
                if( c is MonoBehaviour b )
                    World.Behaviours.Add( b );
            foreach( Transform child in _transform.Children )
                child.gameObject.Register();
        }

        internal void MakeAsset()
        {
            _live = false;
            _wasActive = false;
            World.Objects.Remove( this );
            foreach( Component c in Components )
                if( c is MonoBehaviour b )
                {
                    World.Behaviours.Remove( b );
                    World.Coroutines.RemoveAll( r => r.Owner == b );
                }
            foreach( Transform child in _transform.Children )
                child.gameObject.MakeAsset();
        }

        internal void RefreshActive()
        {
            bool now = _live && activeInHierarchy;
            if( now != _wasActive )
            {
                _wasActive = now;
                foreach( Component c in Components.ToArray() )
                {
                    if( now )
                        c.Activate();
                    else
                        c.Deactivate();
                }
            }
            foreach( Transform child in _transform.Children.ToArray() )
                child.gameObject.RefreshActive();
        }

        internal void MarkDestroyed()
        {
            _destroyed = true;
            _live = false;
            _wasActive = false;
            foreach( Component c in Components )
                c._destroyed = true;
        }
    }
}
