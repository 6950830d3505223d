// Stand-in for the Unity engine's runtime services: Time, Random, Debug, Screen, Application, PlayerPrefs, attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static float _deltaTime;
        internal static bool inFixedStep;
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : _deltaTime; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        /// <summary>
        /// Fixed at 0.02 and read-only here; in Unity 0.02 is only the default, and the property
        /// can be set.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            _deltaTime = unscaledDeltaTime = time = unscaledTime = timeSinceLevelLoad = 0f;
            frameCount = 0;
            timeScale = 1f;
        }

        internal static void BeginFrame( float dt )
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            _deltaTime = dt * timeScale;
            time += _deltaTime;
            timeSinceLevelLoad += _deltaTime;
        }

        internal static void LevelLoaded() { timeSinceLevelLoad = 0f; }
    }

    public static class Random
    {
        static System.Random _random = new System.Random();
        public static int Range( int min, int max ) { return max <= min ? min : _random.Next( min, max ); }
        /// <summary>
        /// The upper bound is never returned, unlike Unity's float Range, which includes max.
        /// </summary>
        public static float Range( float min, float max ) { return min + (float)(_random.NextDouble() * (max - min)); }
    }

    public static class Debug
    {
        public static void Log( object message ) { Host.Log?.Invoke( message?.ToString() ?? "Null" ); }
        public static void LogError( object message ) { Host.Log?.Invoke( "Error: " + message ); }
        public static void LogException( Exception e ) { Host.Log?.Invoke( "Exception: " + e ); }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        public static Resolution currentResolution { get; internal set; } = new Resolution { width = 1920, height = 1080 };
        /// <summary>
        /// The fullscreen flag is ignored and only width and height change, so currentResolution
        /// keeps its value.
        /// </summary>
        public static void SetResolution( int w, int h, bool fullscreen ) { width = w; height = h; }
    }

    public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public enum SystemLanguage { Chinese = 6, Dutch = 9, English = 10, French = 14, German = 15, Italian = 21, Portuguese = 28, Russian = 30, Spanish = 34 }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string _persistentDataPath;
        public static string persistentDataPath
        {
            get { if( _persistentDataPath == null ) Host.UsePath( null ); return _persistentDataPath; }
            internal set { _persistentDataPath = value; }
        }
        public static RuntimePlatform platform { get { return Host.Platform; } }
        public static SystemLanguage systemLanguage { get { return Host.Language; } }
        public static NetworkReachability internetReachability { get { return Host.Reachability; } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Only records the request in Host.QuitRequested, where Unity would close the player.
        /// </summary>
        public static void Quit() { Host.QuitRequested = true; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> _prefs = new Dictionary<string, object>();
        static string _file;

        static Dictionary<string, object> Prefs { get { if( _file == null ) Host.UsePath( null ); return _prefs; } }
        public static int GetInt( string key, int defaultValue = 0 ) { return Prefs.TryGetValue( key, out object v ) && v is int i ? i : defaultValue; }
        public static string GetString( string key, string defaultValue = "" ) { return Prefs.TryGetValue( key, out object v ) && v is string s ? s : defaultValue; }
        public static void SetInt( string key, int value ) { Prefs[key] = value; }
        public static void SetString( string key, string value ) { Prefs[key] = value; }

        /// <summary>
        /// Saving does nothing until Load has set the file path, and prefs are written as JSON rows
        /// such as "score": ["int","12"] instead of Unity's platform store.
        /// </summary>
        public static void Save()
        {
            if( _file == null )
                return;
            var rows = new Dictionary<string, string[]>();
            foreach( var kv in _prefs )
                rows[kv.Key] = kv.Value switch
                {
                    int i => new[] { "int", i.ToString( CultureInfo.InvariantCulture ) },
                    _ => new[] { "string", (string)kv.Value },
                };
            File.WriteAllText( _file, JsonSerializer.Serialize( rows ) );
        }

        internal static void Load()
        {
            _prefs = new Dictionary<string, object>();
            _file = Path.Combine( Application.persistentDataPath, "PlayerPrefs.json" );
            if( !File.Exists( _file ) )
                return;
            foreach( var kv in JsonSerializer.Deserialize<Dictionary<string, string[]>>( File.ReadAllText( _file ) ) )
                _prefs[kv.Key] = kv.Value[0] switch
                {
                    "int" => int.Parse( kv.Value[1], CultureInfo.InvariantCulture ),
                    _ => (object)kv.Value[1],
                };
        }
    }

    [AttributeUsage( AttributeTargets.Field )]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage( AttributeTargets.Method, AllowMultiple = true )]
    public sealed class ContextMenu : Attribute { public ContextMenu( string itemName ) { } }

    [AttributeUsage( AttributeTargets.Field, AllowMultiple = true )]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute( string header ) { } }

    [AttributeUsage( AttributeTargets.Field )]
    public sealed class HideInInspector : Attribute { }
}
