// Stand-in for the Unity engine's Object: null-on-destroy semantics, Instantiate and Destroy.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        string _name;

        /// <summary>
        /// Reading the name of a destroyed object still works here, whereas Unity throws
        /// MissingReferenceException.
        /// </summary>
        public virtual string name { get { return _name ?? ""; } set { _name = value; } }

        public static bool operator ==( Object a, Object b )
        {
            bool an = IsNull( a ), bn = IsNull( b );
            if( an || bn )
                return an && bn;
            return ReferenceEquals( a, b );
        }

        public static bool operator !=( Object a, Object b ) { return !(a == b); }
        public static implicit operator bool( Object o ) { return !IsNull( o ); }
        static bool IsNull( Object o ) { return (object)o == null || o._destroyed; }
        public override bool Equals( object other ) { return other is Object o ? this == o : (other == null && IsNull( this )); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy( Object obj ) { World.Destroy( obj, 0f ); }
        public static void Destroy( Object obj, float t ) { World.Destroy( obj, t ); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components are searched, so asking for GameObject gives an empty array here,
            // whereas Unity returns the active GameObjects themselves.
            return World.Objects.Where( g => g.activeInHierarchy ).SelectMany( g => g.GetComponents<T>() ).ToArray();
        }

        public static Object Instantiate( Object original ) { return Cloner.Clone( original, 0, default, default, null ); }
        public static Object Instantiate( Object original, Vector3 position, Quaternion rotation ) { return Cloner.Clone( original, 1, position, rotation, null ); }
        public static Object Instantiate( Object original, Transform parent ) { return Cloner.Clone( original, 2, default, default, parent ); }
        public static Object Instantiate( Object original, Vector3 position, Quaternion rotation, Transform parent ) { return Cloner.Clone( original, 3, position, rotation, parent ); }
        public static T Instantiate<T>( T original ) where T : Object { return (T)Instantiate( (Object)original ); }
        public static T Instantiate<T>( T original, Vector3 position, Quaternion rotation ) where T : Object { return (T)Instantiate( (Object)original, position, rotation ); }
        public static T Instantiate<T>( T original, Transform parent ) where T : Object { return (T)Instantiate( (Object)original, parent ); }
        public static T Instantiate<T>( T original, Vector3 position, Quaternion rotation, Transform parent ) where T : Object { return (T)Instantiate( (Object)original, position, rotation, parent ); }
    }

    internal static class Cloner
    {
        static readonly Assembly Engine = typeof( Object ).Assembly;

        internal static Object Clone( Object original, int mode, Vector3 position, Quaternion rotation, Transform parent )
        {
            if( original == null )
                throw new ArgumentException( "The Object you want to instantiate is null." );
            GameObject root = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<object, object>( ReferenceEqualityComparer.Instance );
            if( root == null )
            {
                Object asset = (Object)Activator.CreateInstance( original.GetType(), true );
                map[original] = asset;
                CopyFields( original, asset, map );
                asset.name = original.name + "(Clone)";
                return asset;
            }

            var pairs = new List<(Component, Component)>();
            GameObject copy = CopyTree( root, map, pairs );
            foreach( var (from, to) in pairs )
                CopyFields( from, to, map );
            copy.name = root.name + "(Clone)";

            Transform t = copy.transform;
            if( mode == 0 )
            {
                t._localPosition = root.transform.position;
                t._localRotation = root.transform.rotation;
            }
            else if( mode != 2 )
            {
                t._localPosition = position;
                t._localRotation = rotation;
            }
            if( mode >= 2 && parent != null )
            {
                t._parent = parent;
                parent.Children.Add( t );
                if( mode == 3 )
                {
                    t.position = position;
                    t.rotation = rotation;
                }
            }
            if( t._parent == null || t._parent.gameObject._live )
                copy.Register();
            copy.RefreshActive();
            return (Object)map[original];
        }

        static GameObject CopyTree( GameObject source, Dictionary<object, object> map, List<(Component, Component)> pairs )
        {
            GameObject copy = new GameObject( source.name, false );
            copy._activeSelf = source._activeSelf;
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            Transform st = source.transform, ct = copy.transform;
            map[st] = ct;
            ct._localPosition = st._localPosition;
            ct._localRotation = st._localRotation;
            ct._localScale = st._localScale;
            foreach( Component c in source.Components )
            {
                if( c is Transform )
                    continue;
                Component n = (Component)Activator.CreateInstance( c.GetType(), true );
                n._gameObject = copy;
                copy.Components.Add( n );
                map[c] = n;
                pairs.Add( (c, n) );
            }
            foreach( Transform child in st.Children )
            {
                GameObject cc = CopyTree( child.gameObject, map, pairs );
                cc.transform._parent = ct;
                ct.Children.Add( cc.transform );
            }
            return copy;
        }

        static void CopyFields( object from, object to, Dictionary<object, object> map )
        {
            if( from is Behaviour b )
                ((Behaviour)to)._enabled = b._enabled;
            foreach( FieldInfo f in Fields( from.GetType() ) )
                f.SetValue( to, CopyValue( f.GetValue( from ), f.FieldType, map, 0, f.DeclaringType.Assembly == Engine ) );
        }

        internal static IEnumerable<FieldInfo> Fields( Type type )
        {
            for( Type t = type; t != null && t != typeof( object ) && t != typeof( MonoBehaviour ) && t != typeof( Behaviour ) && t != typeof( Component ) && t != typeof( Object ); t = t.BaseType )
                foreach( FieldInfo f in t.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
                    if( t.Assembly == Engine ? !f.IsNotSerialized : IsSerialized( f ) )
                        yield return f;
        }

        internal static bool IsSerialized( FieldInfo f )
        {
            if( f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized )
                return false;
            if( !f.IsPublic && !f.IsDefined( typeof( SerializeField ), true ) )
                return false;
            return IsSerializable( f.FieldType, true );
        }

        static bool IsSerializable( Type t, bool allowCollections )
        {
            if( t.IsPrimitive || t.IsEnum || t == typeof( string ) || typeof( Object ).IsAssignableFrom( t ) )
                return true;
            if( t.IsArray )
                return allowCollections && t.GetArrayRank() == 1 && IsSerializable( t.GetElementType(), false );
            if( t.IsGenericType && t.GetGenericTypeDefinition() == typeof( List<> ) )
                return allowCollections && IsSerializable( t.GetGenericArguments()[0], false );
            if( t.IsValueType && t.Assembly == Engine )
                return true;
            return IsCustom( t );
        }

        internal static object New( Type t )
        {
            return t.IsValueType || t.GetConstructor( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes ) != null
                ? Activator.CreateInstance( t, true ) : RuntimeHelpers.GetUninitializedObject( t );
        }

        static bool IsCustom( Type t )
        {
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !t.IsGenericType && !t.IsPrimitive
                && !typeof( Delegate ).IsAssignableFrom( t ) && !(t.Namespace ?? "").StartsWith( "System" );
        }

        internal static object CopyValue( object v, Type type, Dictionary<object, object> map, int depth, bool engine )
        {
            if( v == null )
            {
                if( engine || depth > 6 )
                    return null;
                if( type.IsArray )
                    return Array.CreateInstance( type.GetElementType(), 0 );
                if( type.IsGenericType && type.GetGenericTypeDefinition() == typeof( List<> ) || IsCustom( type ) )
                    return New( type );
                return null;
            }
            if( v is Object o )
                return map != null && map.TryGetValue( o, out object mapped ) ? mapped : o;
            Type vt = v.GetType();
            if( vt.IsPrimitive || vt.IsEnum || v is string || (vt.IsValueType && vt.Assembly == Engine) )
                return v;
            if( v is Array a && a.Rank == 1 )
            {
                Type et = vt.GetElementType();
                Array n = Array.CreateInstance( et, a.Length );
                for( int i = 0; i < a.Length; ++i )
                    n.SetValue( CopyValue( a.GetValue( i ), et, map, depth + 1, engine ), i );
                return n;
            }
            if( vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof( List<> ) )
            {
                Type et = vt.GetGenericArguments()[0];
                IList n = (IList)Activator.CreateInstance( vt );
                foreach( object e in (IList)v )
                    n.Add( CopyValue( e, et, map, depth + 1, engine ) );
                return n;
            }
            if( IsCustom( vt ) )
            {
                object n = New( vt );
                foreach( FieldInfo f in Fields( vt ) )
                    f.SetValue( n, CopyValue( f.GetValue( v ), f.FieldType, map, depth + 1, engine ) );
                return n;
            }
            return v;
        }
    }
}
