using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixrito.GPG;
using Ixrito.Language;
using Ixrito.Persistence;
using Ixrito.Tools.Motion;
using SkyWriter;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Scenes
{
    using Scenes = SkyWriterHost.Scenes;

    /// <summary>
    /// The game from its start, through the host program's scenes, driven as a player would.
    /// </summary>
    public class SceneFlowTests
    {
        readonly List<string> _log = new List<string>();

        /// <summary>
        /// A fresh world; a save (tutorial step, blocks, unlocked items) when one is given; the
        /// splash scene started.
        /// </summary>
        void Start( int step = -1, int blocks = 25, params string[] unlocked )
        {
            Host.Reset();
            Host.Log = _log.Add;
            Main.ReturnState = GAME_RETURN_STATE.FROM_NOWHERE;
            Main.AdCounter = 0;
            Main.NoAds = false;
            GPGSync<SyncData>.LastSyncedData = null;
            if( step >= 0 )
            {
                SyncData data = new SyncData();
                data.SetToDefault( "none" );
                data.Tutorial.Step = step;
                data.Blocks = blocks;
                foreach( string id in unlocked )
                    data.Items.UnLock( id );
                PersistenceManager<SyncData>.Data = data;
                PersistenceManager<SyncData>.Save();
                Texts.CurrentLanguage = Texts.LANGUAGE.ENGLISH;
            }
            Scenes.Register();
            Scenes.Start();
        }

        static bool Shown( string button )
        {
            return Object.FindObjectsOfType<Ixrito.UI.Touch>().Any( t => t.name.Replace( "(Clone)", "" ) == button.Split( ':' )[0] );
        }

        /// <summary>
        /// Taps a button once it shows and gives the game time to answer; in flight the answer is
        /// not waited for.
        /// </summary>
        static void Tap( string button, float wait = 0.3f )
        {
            Assert.True( Host.RunUntil( () => Shown( button ) ), button + " never shown" );
            Host.Click( SkyWriterHost.Program.Button( button ) );
            Host.Run( wait );
        }

        static void Until( Func<bool> done )
        {
            Assert.True( Host.RunUntil( done, 60f ) );
        }

        static bool In( string scene )
        {
            return SceneManager.GetActiveScene().name == scene;
        }

        static int Blocks { get { return PersistenceManager<SyncData>.Data.Blocks; } }

        /// <summary>
        /// Which of the menu camera's spots the camera stands on (the host puts them 10 apart).
        /// </summary>
        static int CameraSpot { get { return Mathf.RoundToInt( GameObject.Find( "MainCamera" ).transform.position.x / 10f ); } }

        /// <summary>
        /// The save as it stands in its file.
        /// </summary>
        static SyncData Saved()
        {
            SyncData data = new SyncData();
            using( BinaryReader br = new BinaryReader( File.OpenRead( Path.Combine( Application.persistentDataPath, data.FileName ) ) ) )
                data.Load( br );
            return data;
        }

        static void Key( KeyCode key )
        {
            Host.SetKey( key, true );
            Host.Frame();
            Host.SetKey( key, false );
            Host.Run( 0.3f );
        }

        static T Find<T>() where T : Object
        {
            return Object.FindObjectsOfType<T>()[0];
        }

        /// <summary>
        /// Puts the player over each cell of the level's grid in turn, a frame each.
        /// </summary>
        static void Fly( int y, int fromX, int toX )
        {
            Player player = Find<Player>();
            for( int x = fromX; x <= toX; x++ )
            {
                player.transform.position = new Vector3( (x + 0.5f - 8f) * 0.175f, (y + 0.5f - 8f) * 0.175f, 0f );
                Host.Frame();
            }
        }

        /// <summary>
        /// Smoke on or off away from the grid, so that no cell is marked while it changes.
        /// </summary>
        static void ToggleSmoke()
        {
            Fly( 7, -8, -8 );
            Tap( "SmokeButton", 0.02f );
        }

        /// <summary>
        /// Flies the first tutorial level's line with no smoke, through the marker and the finish.
        /// </summary>
        static void FlyFirstLevel()
        {
            Until( () => In( Scenes.GAME ) );
            Tap( "GoButton" );
            Fly( 7, 4, 18 );
        }

        [Fact]
        public void FirstStartGoesFromTheSplashThroughTheLanguageToTheFirstTutorialLevel()
        {
            Start();
            Tap( "SkipButton" );
            Until( () => Shown( "English" ) );
            Assert.True( In( Scenes.MENU ) );
            Assert.False( Shown( "Back" ) );
            Tap( "English" );
            Assert.False( Texts.LanguageNeverSet );
            Tap( "StartButton" );
            Until( () => In( Scenes.GAME ) );
            Assert.Equal( "T_001", LocalData.SelectedLevel );
            Assert.Equal( "T_001", SessionData.Settings.BitmapName );
            Assert.Equal( GameRoot.GAME_MODE.TRACE, SessionData.GameMode );
        }

        [Fact]
        public void AGameRunsFromItsIntroToAPassOrAFailAndBackToTheMenu()
        {
            Start();
            Tap( "LoginButton" );
            Tap( "English" );
            Tap( "StartButton" );
            Until( () => In( Scenes.GAME ) );
            Tap( "GoButton" );
            Player player = Find<Player>();
            player.transform.position = new Vector3( 3.5f, 0f, 0f );
            Tap( "SmokeButton" );
            Assert.True( player.SmokeOn() );
            Tap( "SmokeButton" );
            Assert.False( player.SmokeOn() );

            Tap( "PauseButton" );
            Assert.Equal( 0f, Time.timeScale );
            Tap( "LanguageButton" );
            Tap( "Spanish" );
            Tap( "ResumeButton" );
            Assert.Equal( Texts.LANGUAGE.SPANISH, Texts.CurrentLanguage );
            Assert.Equal( 1f, Time.timeScale );

            PersistenceManager<SyncData>.AddBlocks( 100 );
            Tap( "TrailsButton" );
            Tap( "Trail:1" );
            Tap( "BuyTrail" );
            Tap( "TrailBackButton" );
            Assert.Equal( "Smoke002", PersistentData.Trail );
            Assert.Equal( 75, Blocks );

            Tap( "ShareButton" );
            Tap( "ShareDoneButton" );
            Assert.Contains( "NativeShare: Share", _log );
            Assert.Equal( 1f, Time.timeScale );

            // A pass: the drawing smoked through the marker, a balloon, the finish.
            ToggleSmoke();
            Fly( 7, 4, 11 );
            ToggleSmoke();
            Fly( 4, 3, 3 );
            Assert.Equal( 80, Blocks );
            Fly( 7, 12, 18 );
            Tap( "DrawingButton" );
            LevelSyncData stats = PersistenceManager<SyncData>.Data.GetLevelStats( "T_001" );
            Assert.Equal( 3, stats.Stars );
            Assert.True( stats.Score > 0 );
            Assert.Equal( 80 + 3 * 25, Blocks );
            Assert.Equal( 3, Saved().GetLevelStats( "T_001" ).Stars );
            Assert.False( PersistenceManager<SyncData>.Data.Items.IsItemLocked( "T_002" ) );
            Assert.Equal( 1, PersistenceManager<SyncData>.Data.Tutorial.Step );
            Assert.Contains( _log, l => l.StartsWith( "GPG: report score" ) );
            Tap( "DrawingShare" );
            Tap( "DrawingBack" );
            Tap( "CompleteShare" );
            Tap( "CompleteRestart" );

            // A replay that smokes only part of the drawing passes with fewer stars; the best run stays.
            int score = stats.Score;
            Until( () => In( Scenes.GAME ) );
            Tap( "GoButton" );
            ToggleSmoke();
            Fly( 7, 4, 9 );
            ToggleSmoke();
            Fly( 7, 10, 18 );
            Tap( "CompleteRestart" );
            Assert.Equal( 3, PersistenceManager<SyncData>.Data.GetLevelStats( "T_001" ).Stars );
            Assert.Equal( score, PersistenceManager<SyncData>.Data.GetLevelStats( "T_001" ).Score );

            // Two fails with no smoke: retry, then continue to the menu.
            FlyFirstLevel();
            Tap( "RetryButton" );
            FlyFirstLevel();
            Tap( "FailedContinue" );
            Assert.Equal( 3, PersistenceManager<SyncData>.Data.GetLevelStats( "T_001" ).Stars );

            // Back in the menu an interstitial comes on every third return, from AdMob when no
            // Unity Ads video is ready.
            Until( () => In( Scenes.MENU ) );
            Environment.SetEnvironmentVariable( "UNITY_ADS_NO_FILL", "1" );
            for( int i = 0; i < 3; i++ )
            {
                _log.Clear();
                Tap( "Level:1" );
                Until( () => In( Scenes.GAME ) );
                Tap( "GoButton" );
                Tap( "PauseButton" );
                if( i == 0 )
                {
                    Tap( "RestartButton" );
                    Tap( "GoButton" );
                    Tap( "PauseButton" );
                }
                Tap( "MainMenuButton" );
                Until( () => In( Scenes.MENU ) && Shown( "Level" ) );
                Assert.Equal( i == 1, _log.Any( l => l.StartsWith( "Unity Ads: show video" ) || l.StartsWith( "Mobile ads: show" ) ) );
            }
            Environment.SetEnvironmentVariable( "UNITY_ADS_NO_FILL", null );
        }

        [Fact]
        public void TheHubLeadsToItsMenusShopsServicesFreeFormAndExit()
        {
            Start( 8, 2000, "T_002" );
            Tap( "SkipButton" );
            Tap( "StartButton" );
            Tap( "Level:1" );
            Tap( "OptionsButton" );
            Assert.Equal( (int)CAMERA_POSITION.HUB_MENU, CameraSpot );

            // Options: the language menu, then sign in and out, each with a sync.
            Tap( "LanguageButton" );
            Tap( "Back" );
            Tap( "SignInButton" );
            Until( () => Shown( "SignInButton" ) && GPGInterface.IsAuthenticated() );
            Assert.Contains( _log, l => l.StartsWith( "GPG: write saved game" ) );
            Tap( "SignInButton" );
            Until( () => Shown( "SignInButton" ) && !GPGInterface.IsAuthenticated() );
            Tap( "OptionsBackButton" );

            // The shops, the camera at each one's spot.
            (string open, string back, CAMERA_POSITION spot)[] shops = { ("PilotButton", "PilotBackButton", CAMERA_POSITION.CHARACTER),
                ("TrailButton", "TrailBackButton", CAMERA_POSITION.TRACE), ("PaintButton", "PaintBackButton", CAMERA_POSITION.PAINT_JOB) };
            foreach( var shop in shops )
            {
                Tap( shop.open );
                Until( () => Shown( shop.back ) );
                Assert.Equal( (int)shop.spot, CameraSpot );
                Tap( shop.back );
                Until( () => Shown( "GoButton" ) );
            }

            // A bought plane unlocks its achievement and reports it.
            Tap( "NextPlane" );
            Tap( "BuyPlane" );
            Until( () => Shown( "GoButton" ) );
            Assert.Equal( "Plane002", PersistentData.PlaneModel );
            Assert.Equal( 2000 - 150, Blocks );
            Assert.False( PersistenceManager<SyncData>.Data.UnlockedAchievements.IsItemLocked( "YOUR_ACHIEVEMENT_ID_2" ) );
            Assert.Contains( "GPG: unlock achievement YOUR_ACHIEVEMENT_ID_2 refused, not signed in", _log );

            // The rewarded ad: 750 blocks, and no interstitials after it.
            Tap( "FreeBlocksButton" );
            Until( () => Shown( "GoButton" ) );
            Assert.Equal( 2000 - 150 + 750, Blocks );
            Assert.True( Main.NoAds );

            // The Google buttons: a sign-in first, then the drawer with the platform's screens.
            Tap( "GoogleButton" );
            Until( () => Shown( "GoButton" ) && GPGInterface.IsAuthenticated() );
            Tap( "GoogleButton" );
            Tap( "AchievementsButton" );
            Tap( "LeaderboardsButton" );
            Tap( "QuestsButton" );
            Assert.Contains( "GPG: show achievements", _log );
            Assert.Contains( "GPG: show leaderboards", _log );
            Assert.Contains( "GPG: show quests", _log );

            // Exit confirm: no, then Escape, go back to the hub.
            Key( KeyCode.Escape );
            Tap( "NoButton" );
            Key( KeyCode.Escape );
            Assert.True( Shown( "YesButton" ) );
            Key( KeyCode.Escape );
            Until( () => Shown( "GoButton" ) );

            // Free form: a background bought, the hub, then the game on that background.
            Tap( "LevelButton" );
            Tap( "FreeFormButton" );
            Tap( "Background:1" );
            Tap( "BuyBackground" );
            Tap( "SelectBackground" );
            Assert.Equal( "BCK_002", LocalData.SelectedBackground );
            Tap( "GoButton" );
            Until( () => In( Scenes.GAME ) );
            Assert.Equal( GameRoot.GAME_MODE.FREE_FORM, SessionData.GameMode );
            Tap( "GoButton" );
            Assert.Equal( "background_02", GameObject.Find( "BackgroundSprite" ).GetComponent<SpriteRenderer>().sprite.name );

            // Back from free form to its menu, another background bought, and out: yes saves,
            // syncs the change and quits.
            Tap( "PauseButton" );
            Tap( "MainMenuButton" );
            Tap( "Background:2" );
            Tap( "BuyBackground" );
            Tap( "SelectBackground" );
            Tap( "LevelButton" );
            Tap( "LevelsButton" );
            Tap( "Level:1" );
            Until( () => Shown( "GoButton" ) );
            Assert.Equal( GameRoot.GAME_MODE.TRACE, SessionData.GameMode );
            _log.Clear();
            Key( KeyCode.Escape );
            Tap( "YesButton" );
            Until( () => Host.QuitRequested );
            Assert.Contains( _log, l => l.StartsWith( "GPG: write saved game" ) );
            int blocks = Blocks;
            PersistenceManager<SyncData>.Load();
            Assert.Equal( blocks, Blocks );
        }

        [Fact]
        public void SavesAndSyncsComeWhereTheScenesNameThemAndACloudSaveThatDiffersReloadsTheMenu()
        {
            Start( 8, 2000, "T_002" );
            SyncData cloud = new SyncData();
            cloud.SetToDefault( "local_player" );
            cloud.Blocks = 4321;
            cloud.Tutorial.Step = 8;
            cloud.Items.UnLock( "T_002" );
            Directory.CreateDirectory( Path.Combine( Application.persistentDataPath, "SavedGames" ) );
            using( BinaryWriter bw = new BinaryWriter( File.Create( Path.Combine( Application.persistentDataPath, "SavedGames", cloud.FileName ) ) ) )
                cloud.Save( bw );

            // A purchase in a shop is saved when the hub comes back.
            Tap( "SkipButton" );
            Tap( "StartButton" );
            Tap( "Level:1" );
            Tap( "PaintButton" );
            Tap( "Paint:1" );
            Tap( "BuyPaint" );
            Assert.Equal( 2000, Saved().Blocks );
            Tap( "PaintBackButton" );
            Until( () => Shown( "GoButton" ) );
            Assert.Equal( 2000 - 40, Saved().Blocks );

            // Signing in meets the other save in the cloud: it is put in place and the menu scene
            // starts again from it.
            Tap( "GoogleButton" );
            Until( () => _log.Count( l => l == "scene loaded: " + Scenes.MENU ) == 2 );
            Tap( "StartButton" );
            Assert.Equal( 4321, Blocks );
            Assert.Equal( 4321, Saved().Blocks );

            // A change while signed in is synced before the game loads.
            Tap( "Level:1" );
            Tap( "PaintButton" );
            Tap( "Paint:1" );
            Tap( "BuyPaint" );
            Tap( "PaintBackButton" );
            _log.Clear();
            Tap( "GoButton" );
            Until( () => In( Scenes.GAME ) );
            Assert.Contains( _log, l => l.StartsWith( "GPG: write saved game" ) );
            Assert.Equal( 4321 - 40, Saved().Blocks );
        }

        /// <summary>
        /// A pilot's outfit and a plane's paint put in the save, then the menu scene loaded again.
        /// </summary>
        static void ChooseAndReloadMenu( string pilot, string outfit, string plane, string paint )
        {
            PersistenceManager<SyncData>.Data.SetOutfit( pilot, outfit );
            PersistenceManager<SyncData>.Data.SetSkin( plane, paint );
            SceneManager.LoadScene( Scenes.MENU );
            Host.Frame();
            Tap( "StartButton" );
        }

        [Fact]
        public void BoughtOutfitsAndPaintsStayAtTheNextMenuLoadAndOnesNotBoughtAreUndone()
        {
            Start( 8, 2000, "T_002", "Outfit003", "Plane002", "Plane003", "PaintJob003" );
            Tap( "SkipButton" );
            Until( () => Shown( "StartButton" ) );
            SyncData data = PersistenceManager<SyncData>.Data;
            data.SetSkin( "Plane003", "PaintJob003" );
            ChooseAndReloadMenu( "Pilot001", "Outfit003", "Plane002", "PaintJob001" );
            Assert.Equal( "Outfit003", data.GetOutfit( "Pilot001" ) );
            Assert.Equal( "PaintJob001", data.GetSkin( "Plane002", "PaintJob002" ) );
            Assert.Equal( "PaintJob003", data.GetSkin( "Plane003" ) );

            ChooseAndReloadMenu( "Pilot002", "Outfit004", "Plane002", "PaintJob004" );
            Assert.Equal( "Outfit001", data.GetOutfit( "Pilot001" ) );
            Assert.Equal( "Outfit002", data.GetOutfit( "Pilot002" ) );
            Assert.Equal( "PaintJob001", data.GetSkin( "Plane003" ) );
        }

        static Color SmokeColour
        {
            get { return ((Ixrito.Graphics.MegaTrailRenderer)Tests.Menus.MenuScene.Get( Find<Player>(), "_trailRenderer" )).Col; }
        }

        [Fact]
        public void ALevelStartsWithTheStoredTrail()
        {
            Start( 8, 2000, "T_002", "Smoke002" );
            Tap( "SkipButton" );
            Tap( "StartButton" );
            Tap( "Level:1" );
            Tap( "TrailButton" );
            Tap( "Trail:1" );
            Tap( "TrailBackButton" );
            Tap( "GoButton" );
            Until( () => In( Scenes.GAME ) );
            Tap( "GoButton" );
            Assert.Equal( Color.red, SmokeColour );
        }

        [Fact]
        public void ATrailBoughtInALevelIsSavedAtOnce()
        {
            Start( 8, 190, "T_002" );
            Tap( "SkipButton" );
            Tap( "StartButton" );
            Tap( "Level:1" );
            Tap( "GoButton" );
            Until( () => In( Scenes.GAME ) );
            Tap( "GoButton" );
            Tap( "TrailsButton" );
            Tap( "Trail:1" );
            Tap( "BuyTrail" );
            Tap( "TrailBackButton" );
            Tap( "PauseButton" );
            Tap( "RestartButton" );
            Tap( "GoButton" );
            Assert.Equal( 140, Blocks );
            Assert.Equal( "Smoke002", PersistentData.Trail );
        }

        [Fact]
        public void LevelSelectBackReturnsToTheMenuItCameFromAndLeavesTheNextMenuOpen()
        {
            Start( 8, 2000, "T_002" );
            Tap( "SkipButton" );
            Tap( "StartButton" );
            Tap( "LevelBackButton" );
            Until( () => Shown( "StartButton" ) );
            Tap( "StartButton" );
            Tap( "Level:1" );
            Tap( "LevelButton" );
            Until( () => Shown( "LevelBackButton" ) );
            Key( KeyCode.Escape );
            Until( () => Shown( "GoButton" ) );
            Tap( "PaintButton", 1f );
            Assert.True( Shown( "PaintBackButton" ) );
        }
    }
}
