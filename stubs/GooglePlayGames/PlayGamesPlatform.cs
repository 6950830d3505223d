// Stands in for the Google Play Games plugin's platform: one local player signs in (not without a
// network); scores, achievements, events and the platform screens print what they are asked; saved
// games are files in the folder named by the environment variable GPG_SAVED_GAMES_DIR, else
// <persistent data path>/SavedGames, so two starts pointed at one folder share one cloud.
using System;
using System.IO;
using UnityEngine;

namespace GooglePlayGames
{
    public static class PlayGamesPlatform
    {
        public const string LocalPlayerId = "local_player";

        static bool _signedIn;

        internal static void Reset() { _signedIn = false; }

        static string SavedGamesFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable( "GPG_SAVED_GAMES_DIR" );
                return string.IsNullOrEmpty( folder ) ? Path.Combine( Application.persistentDataPath, "SavedGames" ) : folder;
            }
        }

        public static void Activate() { Debug.Log( "GPG: activate" ); }

        public static void Authenticate( Action<bool> callback )
        {
            _signedIn = Application.internetReachability != NetworkReachability.NotReachable;
            Debug.Log( _signedIn ? "GPG: signed in " + LocalPlayerId : "GPG: sign-in failed, no network" );
            callback( _signedIn );
        }

        public static bool IsAuthenticated() { return _signedIn; }

        public static void SignOut()
        {
            _signedIn = false;
            Debug.Log( "GPG: signed out" );
        }

        public static void ReportScore( long score, string leaderboardId, Action<bool> callback )
        {
            Debug.Log( "GPG: report score " + score + " to " + leaderboardId + ( _signedIn ? "" : " refused, not signed in" ) );
            callback( _signedIn );
        }

        public static void UnlockAchievement( string achievementId, Action<bool> callback )
        {
            Debug.Log( "GPG: unlock achievement " + achievementId + ( _signedIn ? "" : " refused, not signed in" ) );
            callback( _signedIn );
        }

        public static void IncrementEvent( string eventId, uint count )
        {
            Debug.Log( "GPG: event " + eventId + " +" + count + ( _signedIn ? "" : " refused, not signed in" ) );
        }

        public static void ShowAchievementsUI() { Show( "achievements" ); }
        public static void ShowLeaderboardUI() { Show( "leaderboards" ); }
        public static void ShowQuestsUI() { Show( "quests" ); }

        static void Show( string screen )
        {
            Debug.Log( "GPG: show " + screen + ( _signedIn ? "" : " refused, not signed in" ) );
        }

        /// <summary>Calls back with false when not signed in, else true and the bytes (null when no such game).</summary>
        public static void ReadSavedGame( string name, Action<bool, byte[]> callback )
        {
            string file = Path.Combine( SavedGamesFolder, name );
            byte[] data = _signedIn && File.Exists( file ) ? File.ReadAllBytes( file ) : null;
            Debug.Log( "GPG: read saved game " + name + ( !_signedIn ? " refused, not signed in" : data == null ? ": none" : ": " + data.Length + " bytes" ) );
            callback( _signedIn, data );
        }

        public static void WriteSavedGame( string name, byte[] data, Action<bool> callback )
        {
            Debug.Log( "GPG: write saved game " + name + ": " + data.Length + " bytes" + ( _signedIn ? "" : " refused, not signed in" ) );
            if( _signedIn )
            {
                Directory.CreateDirectory( SavedGamesFolder );
                File.WriteAllBytes( Path.Combine( SavedGamesFolder, name ), data );
            }
            callback( _signedIn );
        }
    }
}
