// What the engine's scene and prefab files hold, written as code: objects, components and their
// serialized fields.
using System;
using System.Collections.Generic;
using System.Reflection;
using Ixrito.Language;
using UnityEngine;
using Object = UnityEngine.Object;
using Touch = Ixrito.UI.Touch;

namespace SkyWriterHost
{
    public static class Build
    {
        /// <summary>
        /// Roots made by Obj with no parent wait here until End turns them on. Prefab takes its
        /// root out of this list again.
        /// </summary>
        static readonly List<GameObject> _roots = new List<GameObject>();
        /// <summary>
        /// One font object, shared by every TextMesh that Text makes and listed as the only entry
        /// of the Fonts field that Texts fills.
        /// </summary>
        static readonly Font _font = new Font { name = "Font", material = new Material( (Shader)null ) };

        /// <summary>
        /// Objects are made inactive and set going together at End, as a scene or prefab is read
        /// whole before any Awake.
        /// </summary>
        public static GameObject Obj( string name, Object parent = null, bool active = true )
        {
            GameObject go = new GameObject( name );
            // A root starts inactive whatever active says. A child gets its active flag at once,
            // but it stays inactive in the hierarchy until End turns its root on.
            if( parent == null )
            {
                go.SetActive( false );
                _roots.Add( go );
            }
            else
            {
                // parent must be a GameObject or a Component; any other Object fails the cast.
                // Passing false keeps the new object's local position rather than its world
                // position.
                go.transform.SetParent( parent is GameObject g ? g.transform : ((Component)parent).transform, false );
                go.SetActive( active );
            }
            return go;
        }

        public static void End()
        {
            // The loop walks a copy, so code run by activating a root cannot disturb it by
            // changing the list.
            foreach( GameObject go in _roots.ToArray() )
                go.SetActive( true );
            _roots.Clear();
        }

        /// <summary>
        /// Registers a prefab built with Obj as a resource; it stays an asset and is not run.
        /// </summary>
        public static T Prefab<T>( string path, T root ) where T : Component
        {
            Host.RegisterResource( path, root.gameObject );
            // Taken out of the waiting roots, so End never turns this object on.
            _roots.Remove( root.gameObject );
            // Obj left the root inactive; it is turned on here, outside End.
            root.gameObject.SetActive( true );
            return root;
        }

        /// <summary>
        /// Hides the component's object and returns the GameObject, for fields that hold an object
        /// rather than a component.
        /// </summary>
        public static GameObject Off( Component c )
        {
            c.gameObject.SetActive( false );
            return c.gameObject;
        }

        public static T Add<T>( GameObject go, params object[] fields ) where T : Component
        {
            return Set( go.AddComponent<T>(), fields );
        }

        public static T Add<T>( Component c, params object[] fields ) where T : Component
        {
            // Adds the new component to the given component's own object, so the two sit side by
            // side.
            return Add<T>( c.gameObject, fields );
        }

        /// <summary>
        /// Fills serialized fields given as name, value pairs.
        /// </summary>
        public static T Set<T>( T target, params object[] fields )
        {
            // fields alternate name and value, so ("ID", 3) sets the field ID to 3. An odd count
            // throws IndexOutOfRangeException when the last name has no value.
            for( int i = 0; i < fields.Length; i += 2 )
            {
                FieldInfo f = null;
                // With DeclaredOnly, GetField sees one class's own fields only, so the loop climbs
                // from the runtime type through each base type. This is how a private field
                // declared on a base class is reached.
                for( Type t = target.GetType(); f == null; t = t.BaseType )
                    f = t.GetField( (string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly );
                // SetValue throws ArgumentException when the value's type does not fit the field.
                f.SetValue( target, fields[i + 1] );
            }
            return target;
        }

        public static Transform Spot( string name, Object parent, float x, float y, float z = 0f )
        {
            Transform t = Obj( name, parent ).transform;
            // The position is local to the parent, so Spot("Left", page, -4.5f, 0) sits 4.5 units
            // left of the page's origin.
            t.localPosition = new Vector3( x, y, z );
            return t;
        }

        public static Camera Cam( string name, Object parent, bool orthographic, bool enabled = true )
        {
            // orthographic is filled through Set by field name, like any other serialized field.
            Camera cam = Add<Camera>( Obj( name, parent ), "orthographic", orthographic );
            cam.enabled = enabled;
            return cam;
        }

        public static TextMesh Text( string name, Object parent, string text = "" )
        {
            GameObject go = Obj( name, parent );
            // The MeshRenderer goes on the object before the TextMesh that draws through it.
            go.AddComponent<MeshRenderer>();
            return Add<TextMesh>( go, "text", text, "font", _font );
        }

        public static MultiLanguageText Label( string name, Object parent, Texts.TEXTS content )
        {
            TextMesh text = Text( name, parent );
            // The label's _text array holds just the one TextMesh made above, and _content is the
            // text key it shows.
            return Add<MultiLanguageText>( text, "_content", content, "_text", new[] { text } );
        }

        public static Touch Button( string name, Object parent, int id, bool active = true )
        {
            GameObject go = Obj( name, parent, active );
            // Every button is put on the UI layer, whatever its parent.
            go.layer = Layers.UI;
            return Add<Touch>( go, "ID", id );
        }

        public static Touch Button( string name, Object parent, Ixrito.UI.Menu.BUTTONS id, bool active = true )
        {
            return Button( name, parent, (int)id, active );
        }

        public static SpriteRenderer Sprite( string name, Object parent )
        {
            return Add<SpriteRenderer>( Obj( name, parent ) );
        }

        public static Ixrito.Persistence.ItemLock Lock( GameObject go, string id, int price )
        {
            // A price of 0 gives UnlockedByDefault true and BlockPrice 0. A price of 150 gives a
            // locked item that costs 150.
            return Add<Ixrito.Persistence.ItemLock>( go, "ID", id, "UnlockedByDefault", price == 0, "BlockPrice", price );
        }

        public static Texts Texts()
        {
            return Add<Texts>( Obj( "Texts" ), "Fonts", new[] { _font } );
        }

        public static Material Material( string name )
        {
            // A material with no shader, named so that it can be told apart.
            return new Material( (Shader)null ) { name = name };
        }

        public static Sprite Image( string name )
        {
            // A blank 4 by 4 texture, the whole of it as the sprite's rectangle, with the pivot at
            // its centre.
            Sprite s = UnityEngine.Sprite.Create( new Texture2D( 4, 4 ), new Rect( 0, 0, 4, 4 ), new Vector2( 0.5f, 0.5f ) );
            s.name = name;
            return s;
        }
    }
}
