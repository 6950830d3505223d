// Stand-in for the Unity engine's player: the host that owns the world, runs frames and feeds input.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static Action<string> Log = Console.WriteLine;
        public static bool QuitRequested;
        public static readonly List<(Vector3 position, Color color)> Drawn = new List<(Vector3, Color)>(); // GL vertices of the last frame
        public static List<string> ResourceFolders = DefaultFolders();
        public static RuntimePlatform Platform = RuntimePlatform.Android;
        public static SystemLanguage Language = SystemLanguage.English;
        public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        // The player writes PlayerPrefs to disk when the application exits.
        static Host() { AppDomain.CurrentDomain.ProcessExit += ( s, e ) => PlayerPrefs.Save(); }

        static List<string> DefaultFolders() { return new List<string> { Path.Combine( AppContext.BaseDirectory, "Resources" ) }; }

        public static void Reset( string persistentDataPath = null )
        {
            PlayerPrefs.Save();
            World.Clear();
            Time.Reset();
            Input.Reset();
            Resources.Reset();
            SceneManager.Reset();
            AudioListener.volume = 1f;
            ResourceFolders = DefaultFolders();
            QuitRequested = false;
            GooglePlayGames.PlayGamesPlatform.Reset();
            SetScreen( 1920, 1080 );
            UsePath( persistentDataPath );
        }

        internal static void UsePath( string path )
        {
            if( path == null )
                path = Path.Combine( Path.GetTempPath(), "unity-host-" + Guid.NewGuid().ToString( "N" ) );
            Directory.CreateDirectory( path );
            Application.persistentDataPath = path;
            PlayerPrefs.Load();
        }

        public static void SetScreen( int width, int height )
        {
            Screen.currentResolution = new Resolution { width = width, height = height };
            Screen.width = width; Screen.height = height;
        }

        public static void Frame( float deltaTime = 0.02f ) { World.Frame( deltaTime ); }

        public static void Run( float seconds, float deltaTime = 0.02f )
        {
            for( float t = 0f; t < seconds - deltaTime * 0.5f; t += deltaTime )
                World.Frame( deltaTime );
        }

        public static bool RunUntil( Func<bool> done, float maxSeconds = 30f, float deltaTime = 0.02f )
        {
            for( float t = 0f; t < maxSeconds; t += deltaTime )
            {
                if( done() )
                    return true;
                World.Frame( deltaTime );
            }
            return done();
        }

        public static void RegisterResource( string path, Object asset ) { Resources.Register( path, asset ); }
        public static void RegisterScene( string name, Action build ) { SceneManager.Register( name, build ); }

        public static void Click( GameObject go ) { Press( go ); Release( go ); }
        public static void Press( GameObject go ) { Mouse( go, "OnMouseDown" ); }
        public static void Release( GameObject go ) { Mouse( go, "OnMouseUp" ); }
        /// <summary>
        /// Any live, active object gets the message, with no hit test; in Unity, OnMouseDown and
        /// OnMouseUp reach only an object whose collider is under the pointer.
        /// </summary>
        static void Mouse( GameObject go, string message )
        {
            if( go != null && go._live && go.activeInHierarchy )
                go.Send( message );
        }

        public static void SetKey( KeyCode key, bool down ) { Input.SetKey( key, down ); }
        public static void SetMouse( Vector3 position, bool leftButtonDown ) { Input.SetMouse( position, leftButtonDown ); }
        public static void SetTouches( params Touch[] touches ) { Input.SetTouches( touches ); }
    }
}
