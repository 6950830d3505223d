// Stand-in for the Unity engine's SceneManager and Scene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static string _active = "";
        static string _pending;

        internal static void Reset() { _scenes.Clear(); _active = ""; _pending = null; }
        internal static void Register( string name, Action build ) { _scenes[name] = build; }

        public static Scene GetActiveScene() { return new Scene { name = _active }; }

        public static void LoadScene( string sceneName )
        {
            if( !_scenes.ContainsKey( sceneName ) )
                Debug.LogError( "Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings." );
            else
                _pending = sceneName;
        }

        /// <summary>
        /// Here a scene is a registered build callback, run after every root object in
        /// World.Objects has been destroyed.
        /// </summary>
        internal static void LoadPending()
        {
            if( _pending == null )
                return;
            string name = _pending;
            _pending = null;
            foreach( GameObject go in World.Objects.Where( g => g.transform.parent == null ).ToArray() )
                World.DestroyNow( go );
            _active = name;
            Time.LevelLoaded();
            _scenes[name]();
        }
    }
}
