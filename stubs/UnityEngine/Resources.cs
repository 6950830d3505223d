// Stand-in for the Unity engine's Resources, TextAsset and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> _registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        internal static void Reset() { _registered.Clear(); _loaded.Clear(); }

        internal static void Register( string path, Object asset )
        {
            GameObject go = asset as GameObject ?? (asset as Component)?.gameObject;
            go?.MakeAsset();
            _registered[path] = go ?? asset;
        }

        public static Object Load( string path ) { return Load( path, typeof( Object ) ); }
        public static T Load<T>( string path ) where T : Object { return (T)Load( path, typeof( T ) ); }

        static Object Load( string path, Type type )
        {
            if( _registered.TryGetValue( path, out Object obj ) || _loaded.TryGetValue( path, out obj ) || (obj = LoadFile( path )) != null )
            {
                if( type.IsInstanceOfType( obj ) )
                    return obj;
                if( obj is GameObject go && typeof( Component ).IsAssignableFrom( type ) )
                    return go.GetComponent( type );
                // Asking for a Sprite from a loaded texture builds one cached sprite over the
                // whole texture with a centred pivot, whereas Unity returns a Sprite only for
                // textures imported as sprites.
                if( obj is Texture2D tex && type == typeof( Sprite ) )
                {
                    if( !_loaded.TryGetValue( path + ":Sprite", out Object sprite ) )
                        _loaded[path + ":Sprite"] = sprite = Sprite.Create( tex, new Rect( 0, 0, tex.width, tex.height ), new Vector2( 0.5f, 0.5f ) );
                    return sprite;
                }
            }
            return null;
        }

        static Object LoadFile( string path )
        {
            foreach( string folder in Host.ResourceFolders )
            {
                string file = Path.Combine( folder, path );
                Object obj = null;
                foreach( string ext in new[] { ".json", ".txt", ".bytes" } )
                    if( File.Exists( file + ext ) )
                        obj = new TextAsset( File.ReadAllBytes( file + ext ) );
                if( obj == null && File.Exists( file + ".png" ) )
                {
                    Texture2D tex = new Texture2D( 2, 2 );
                    tex.LoadImage( File.ReadAllBytes( file + ".png" ) );
                    obj = tex;
                }
                if( obj != null )
                {
                    obj.name = Path.GetFileName( path );
                    _loaded[path] = obj;
                    return obj;
                }
            }
            return null;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        internal TextAsset( byte[] bytes ) { _bytes = bytes; }
        public string text { get { return new UTF8Encoding( false ).GetString( _bytes ).TrimStart( '\uFEFF' ); } }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Unity's JsonUtility needs a plain serializable class or struct at the top level, but
        /// this also accepts arrays, lists, strings and primitives there.
        /// </summary>
        public static T FromJson<T>( string json ) { return (T)Read( JsonNode.Parse( json ), typeof( T ), null ); }

        static object Read( JsonNode node, Type type, object into )
        {
            if( node == null )
                return type.IsValueType ? Activator.CreateInstance( type ) : null;
            if( type == typeof( string ) )
                return node.GetValue<string>();
            if( type.IsEnum )
                return Enum.ToObject( type, node.GetValue<long>() );
            if( type.IsPrimitive )
                return type == typeof( bool ) ? node.GetValue<bool>() : Convert.ChangeType( node.GetValue<double>(), type );
            if( type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof( List<> )) )
            {
                Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance( typeof( List<> ).MakeGenericType( et ) );
                foreach( JsonNode e in node.AsArray() )
                    list.Add( Read( e, et, null ) );
                if( !type.IsArray )
                    return list;
                Array a = Array.CreateInstance( et, list.Count );
                list.CopyTo( a, 0 );
                return a;
            }
            object obj = into ?? Cloner.New( type );
            JsonObject o = node.AsObject();
            foreach( FieldInfo f in Cloner.Fields( type ) )
                if( o.TryGetPropertyValue( f.Name, out JsonNode v ) )
                    f.SetValue( obj, Read( v, f.FieldType, type.IsValueType ? null : f.GetValue( obj ) ) );
            return obj;
        }
    }
}
