// The game's three scenes (splash, menu "level_selection", game "smokegrid") and the prefabs the
// stores and menus load, with a small set of items; registered with the engine stand-in.
using System.Linq;
using Ixrito;
using Ixrito.Core;
using Ixrito.Graphics;
using Ixrito.Graphics.SpriteAnimation;
using Ixrito.Graphics.TileEngine;
using Ixrito.ResourceManagement;
using Ixrito.Tools.Motion;
using Ixrito.Tools.Phaser;
using Ixrito.UI;
using Ixrito.UI.Menu;
using SkyWriter;
using SkyWriter.Controls;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;
using static SkyWriterHost.Build;
using B = Ixrito.UI.Menu.BUTTONS;
using T = Ixrito.Language.Texts.TEXTS;
using Touch = Ixrito.UI.Touch;

namespace SkyWriterHost
{
    public static class Scenes
    {
        /// <summary>
        /// Names passed to RegisterScene and LoadScene. MENU is also the scene that the splash
        /// loads next.
        /// </summary>
        public const string SPLASH = "splash", MENU = "level_selection", GAME = "smokegrid";

        // Items: id, price in blocks (0: unlocked by default), then what each kind needs.
        static readonly (string id, int price, string paint)[] PLANES = { ("Plane001", 0, "PaintJob001"), ("Plane002", 150, "PaintJob002"), ("Plane003", 300, "PaintJob003") };
        /// <summary>
        /// Each pilot lists its own outfits. Each outfit id in OUTFITS appears in exactly one
        /// pilot's list.
        /// </summary>
        static readonly (string id, int price, string[] outfits)[] PILOTS = { ("Pilot001", 0, new[] { "Outfit001", "Outfit003" }), ("Pilot002", 0, new[] { "Outfit002", "Outfit004" }) };
        static readonly (string id, int price, T name)[] OUTFITS = { ("Outfit001", 0, T.OUTFIT_CASUAL), ("Outfit002", 0, T.OUTFIT_AVIATOR), ("Outfit003", 50, T.OUTFIT_BARON), ("Outfit004", 60, T.OUTFIT_ALIEN) };
        /// <summary>
        /// Only the first three paints serve as planes' default paints; PaintJob004 is bought
        /// separately.
        /// </summary>
        static readonly (string id, int price, T name)[] PAINTS = { ("PaintJob001", 0, T.DEFAULT), ("PaintJob002", 40, T.LOVE), ("PaintJob003", 80, T.FIRE), ("PaintJob004", 120, T.GOLD) };
        /// <summary>
        /// A smoke's position in this table becomes its TileIndex, so Smoke002 gets 1.
        /// </summary>
        static readonly (string id, int price, Color col)[] SMOKES = { ("Smoke001", 0, Color.white), ("Smoke002", 50, Color.red), ("Smoke003", 75, Color.yellow) };
        /// <summary>
        /// The file name is both the resource path of the background sprite and the BackgroundFile
        /// its setting names.
        /// </summary>
        static readonly (string id, int price, string file)[] BACKGROUNDS = { ("BCK_001", 0, "background_01"), ("BCK_002", 30, "background_02"), ("BCK_003", 60, "background_03") };
        // Levels: id, store category, hard, background, the cell of the level's marker on its 16x16
        // drawing; T_001 is unlocked, each pass unlocks the next.
        static readonly (string id, string category, bool hard, BackgroundSelector.BACKGROUND bg, int x, int y)[] LEVELS = {
            ("T_001", "Tutorial", false, BackgroundSelector.BACKGROUND.MEADOW, 8, 7), ("T_002", "Tutorial", false, BackgroundSelector.BACKGROUND.MEADOW, 8, 7),
            ("T_003", "Tutorial", false, BackgroundSelector.BACKGROUND.FARM, 8, 7), ("T_004", "Tutorial", false, BackgroundSelector.BACKGROUND.FARM, 11, 11),
            ("T_005", "Tutorial", false, BackgroundSelector.BACKGROUND.SNOWTOP, 8, 3), ("T_006", "Tutorial", false, BackgroundSelector.BACKGROUND.SNOWTOP, 12, 11),
            ("D0_001", "Diff0", false, BackgroundSelector.BACKGROUND.NIGHT_CITY, 4, 3), ("D0_002", "Diff0", true, BackgroundSelector.BACKGROUND.MEADOW, 8, 7) };
        /// <summary>
        /// The size of one cell of a level's drawing. The marker position is (x - 7.5) * CELL, so
        /// cell 8 lands at 0.0875 and cell 11 at 0.6125, which centres the 16 cells on the origin.
        /// </summary>
        const float CELL = 0.175f;

        /// <summary>
        /// Prefab components built by Prefabs and handed to the menu and game scenes as their item
        /// prefabs. They are null until Register has run.
        /// </summary>
        static ShopButton _outfitButton, _paintButton, _backgroundButton;
        static LevelSelectMenuItem _levelItem;
        static Balloon _balloon;

        /// <summary>
        /// The scene builders are stored to run on each load, while every prefab is built right
        /// away.
        /// </summary>
        public static void Register()
        {
            Host.RegisterScene( SPLASH, Splash );
            Host.RegisterScene( MENU, Menu );
            Host.RegisterScene( GAME, Game );
            Prefabs();
        }

        public static void Start()
        {
            // Loads the splash scene and runs one frame at once, before any command is read.
            SceneManager.LoadScene( SPLASH );
            Host.Frame();
        }

        /// <summary>
        /// Zero-based index to a three-digit, one-based suffix: 0 gives "001" and 9 gives "010".
        /// </summary>
        static string N( int i ) { return (i + 1).ToString( "D3" ); }

        /// <summary>
        /// Every kind of item is registered under its own folder, numbered from 001 in table order,
        /// as in "Planes/Plane002" for the second plane.
        /// </summary>
        static void Prefabs()
        {
            for( int i = 0; i < PLANES.Length; i++ )
            {
                GameObject go = Obj( PLANES[i].id );
                // The trail and pilot anchors are children of the plane, so they move with it.
                GameObject trail = Obj( "TrailAnchor", go.transform ), seat = Obj( "PilotAnchor", go.transform );
                // PlaneID is one-based, matching the number in the plane's resource path.
                Add<PlaneSettings>( go, "PlaneID", i + 1, "DefaultPaintJob", PLANES[i].paint );
                // Lock puts the ItemLock on the same object as the Plane. The only renderer listed
                // is the Body child's MeshRenderer.
                Prefab( "Planes/Plane" + N( i ), Add<Plane>( go, "_trailAnchor", trail, "_pilotAnchor", seat, "Lock", Lock( go, PLANES[i].id, PLANES[i].price ),
                    "_renderers", new Renderer[] { Add<MeshRenderer>( Obj( "Body", go ) ) }, "_wingTrails", new[] { Obj( "WingTrail", go ) }, "_engineSound", Add<AudioSource>( go ) ) );
            }
            for( int i = 0; i < PILOTS.Length; i++ )
            {
                GameObject go = Obj( PILOTS[i].id );
                // Head at (0, 1) and shoulders at (-1, 0) and (1, 0), each relative to the pilot.
                CharacterAnimator anim = Add<CharacterAnimator>( go, "_head", Spot( "Head", go, 0, 1 ), "_leftShoulder", Spot( "LeftShoulder", go, -1, 0 ), "_rightShoulder", Spot( "RightShoulder", go, 1, 0 ) );
                anim.enabled = false; // Pilot.StartAnimation sets it going
                Prefab( "Pilots/Pilot" + N( i ), Add<Pilot>( go, "_renderer", Add<MeshRenderer>( go ), "Lock", Lock( go, PILOTS[i].id, PILOTS[i].price ), "Outfits", PILOTS[i].outfits, "_animator", anim ) );
            }
            for( int i = 0; i < OUTFITS.Length; i++ )
            {
                GameObject go = Obj( OUTFITS[i].id );
                // The outfit's skin material and icon are both named after its id.
                Prefab( "PilotOutfits/Outfit" + N( i ), Add<Outfit>( go, "Lock", Lock( go, OUTFITS[i].id, OUTFITS[i].price ), "Skin", Material( OUTFITS[i].id ), "Icon", Image( OUTFITS[i].id ), "Name", OUTFITS[i].name ) );
            }
            for( int i = 0; i < PAINTS.Length; i++ )
            {
                GameObject go = Obj( PAINTS[i].id );
                Prefab( "PaintJobs/PlanePaint" + N( i ), Add<PaintJob>( go, "Lock", Lock( go, PAINTS[i].id, PAINTS[i].price ), "Skin", Material( PAINTS[i].id ), "Icon", Image( PAINTS[i].id ), "Name", PAINTS[i].name ) );
            }
            for( int i = 0; i < SMOKES.Length; i++ )
            {
                GameObject go = Obj( SMOKES[i].id );
                // The colour and tile index of each smoke come straight from its row in SMOKES.
                Prefab( "SmokeSettings/Smoke" + N( i ), Add<Smoke>( go, "Lock", Lock( go, SMOKES[i].id, SMOKES[i].price ), "Col", SMOKES[i].col, "TileIndex", i ) );
            }
            // One trail renderer prefab at Smokes/Smoke000, apart from the per-colour smoke
            // settings under SmokeSettings.
            Prefab( "Smokes/Smoke000", Add<MegaTrailRenderer>( Obj( "Smoke000" ), "_material", Material( "Smoke" ) ) );
            for( int i = 0; i < BACKGROUNDS.Length; i++ )
            {
                GameObject go = Obj( BACKGROUNDS[i].id );
                // The background sprite is registered under its file name before the setting that
                // refers to that file.
                Host.RegisterResource( "Backgrounds/" + BACKGROUNDS[i].file, Image( BACKGROUNDS[i].file ) );
                Prefab( "Backgrounds/Background" + N( i ), Add<BackgroundSetting>( go, "Lock", Lock( go, BACKGROUNDS[i].id, BACKGROUNDS[i].price ), "BackgroundFile", BACKGROUNDS[i].file,
                    "Icon", Image( BACKGROUNDS[i].id ), "Preview", Image( BACKGROUNDS[i].file ) ) );
            }
            // background_04 exists only as a sprite resource; no BackgroundSetting item names it.
            Host.RegisterResource( "Backgrounds/background_04", Image( "background_04" ) );
            // Distinct keeps first-appearance order: Tutorial, then Diff0. Numbering restarts in
            // each category, giving Levels/Tutorial/Level001 to Level006 and Levels/Diff0/Level001
            // to Level002.
            foreach( string category in LEVELS.Select( l => l.category ).Distinct() )
            {
                var levels = LEVELS.Where( l => l.category == category ).ToArray();
                for( int i = 0; i < levels.Length; i++ )
                {
                    GameObject go = Obj( "Level" + N( i ) ), settings = Obj( "Settings", go );
                    // BitmapName is the level id. Every level gets the same 60 second star
                    // threshold and 120 second maximum.
                    Add<LevelSettings>( settings, "Hard", levels[i].hard, "Background", levels[i].bg, "BitmapName", levels[i].id, "CompletionTimeStarThreshold", 60f, "MaxTime", 120f );
                    GameObject marker = Obj( "Marker", settings );
                    // Cell (4, 3) of D0_001 gives (-3.5 * 0.175, -4.5 * 0.175), that is (-0.6125,
                    // -0.7875), relative to the level's settings.
                    marker.transform.localPosition = new Vector3( (levels[i].x - 7.5f) * CELL, (levels[i].y - 7.5f) * CELL, 0f );
                    // Add with a component argument puts the Marker on the collider's own object,
                    // next to its trigger sphere.
                    Add<Marker>( Add<SphereCollider>( marker, "isTrigger", true, "radius", 0.2f ), "_text", Text( "Number", marker ), "_sphere", Spot( "Sphere", marker, 0, 0 ) );
                    // T_001 has price 0 and so starts unlocked; every other level gets a price of
                    // 1000. LeaderboardIndex restarts from 0 in each category.
                    Prefab( "Levels/" + category + "/Level" + N( i ), Add<LevelStoreItem>( go, "Lock", Lock( go, levels[i].id, levels[i].id == "T_001" ? 0 : 1000 ), "LeaderboardIndex", i ) );
                }
            }
            // The shop buttons for outfits, paints and backgrounds become prefabs under Prefabs/,
            // and the menus copy them.
            _outfitButton = ShopButtonPrefab( "Outfit" );
            _paintButton = ShopButtonPrefab( "Paint" );
            _backgroundButton = ShopButtonPrefab( "Background" );
            // A null parent makes this Touch a root, so Prefab can register it. Its ID is 0.
            Touch touch = Button( "Level", null, 0 );
            _levelItem = Prefab( "Prefabs/Level", Add<LevelSelectMenuItem>( touch, "Button", touch, "_image", Add<SpriteRenderer>( touch ), "_lock", Obj( "Locked", touch ) ) );
            GameObject balloon = Obj( "Balloon" );
            // The balloon sits on the level-items layer and has a trigger collider.
            balloon.layer = Layers.LEVEL_ITEMS;
            Add<SphereCollider>( balloon, "isTrigger", true );
            _balloon = Prefab( "Prefabs/Balloon", Add<Balloon>( balloon, "_animation", Add<SimpleAnimation>( balloon ) ) );
            // Each menu is built and registered whole; its UI child stays inactive as Obj made it.
            Prefab( "Menus/LanguageMenu", LanguageMenu() );
            Prefab( "Menus/OptionsMenu", OptionsMenu() );
            Prefab( "Menus/TrailMenu", TrailMenu() );
        }

        static ShopButton ShopButtonPrefab( string name )
        {
            // The Touch is the root of the prefab, and it is also passed as the ShopButton's
            // Button.
            Touch t = Button( name, null, 0 );
            GameObject price = Obj( "Price", t );
            // Price text, shadow, background and currency mark all sit under one Price child.
            return Prefab( "Prefabs/" + name, Add<ShopButton>( t, "Button", t, "Text", Label( "Name", t, T.NONE ), "Icon", Sprite( "Icon", t ), "_priceText", Text( "PriceText", price ),
                "_priceShadow", Text( "PriceShadow", price ), "_background", Sprite( "PriceBackground", price ), "_currencySymbol", Obj( "Blocks", price ) ) );
        }

        /// <summary>
        /// A Buy button's price, under the button so that it hides with it.
        /// </summary>
        static BuyButton BuyPrice( string name, Touch buy )
        {
            // The price object is a child of the Buy button, so hiding that button hides the price
            // as well.
            GameObject go = Obj( name, buy );
            return Add<BuyButton>( go, "_priceText", Text( "Price", go ), "_priceShadow", Text( "PriceShadow", go ), "_background", Sprite( "Background", go ), "_currencySymbol", Obj( "Blocks", go ) );
        }

        static SoundToggle SoundToggle( Object parent )
        {
            GameObject go = Obj( "SoundIcons", parent );
            // Each state has an array of one sprite renderer.
            return Add<SoundToggle>( go, "_on", new Renderer[] { Sprite( "SoundOn", go ) }, "_off", new Renderer[] { Sprite( "SoundOff", go ) } );
        }

        /// <summary>
        /// A page of items laid out between anchors, three to a line and two lines a page.
        /// </summary>
        static MenuPage Page( Object parent )
        {
            GameObject go = Obj( "Page", parent );
            return Add<MenuPage>( go, "ItemWidth", 3f, "ItemHeight", 2f, "LeftAnchor", Spot( "Left", go, -4.5f, 0 ), "RightAnchor", Spot( "Right", go, 4.5f, 0 ),
                "TopAnchor", Spot( "Top", go, 0, 2.5f ), "BottomAnchor", Spot( "Bottom", go, 0, -1.5f ) );
        }

        static LanguageMenu LanguageMenu()
        {
            GameObject go = Obj( "LanguageMenu" ), ui = Obj( "LanguageUI", go, false );
            Label( "Title", ui, T.LANGUAGE_TITLE );
            string[] names = { "Back", "English", "Russian", "Spanish", "French", "German", "Dutch", "Italian" };
            // Each button's ID is its index in names: Back 0, English 1, up to Italian 7.
            return Add<LanguageMenu>( go, "_ui", ui, "_buttons", names.Select( ( n, i ) => Button( n, ui, i ) ).ToArray() );
        }

        static OptionsMenu OptionsMenu()
        {
            GameObject go = Obj( "OptionsMenu" ), ui = Obj( "OptionsUI", go, false );
            Label( "Title", ui, T.OPTIONS );
            // The controls button has ID -1 and is not among _buttons; the menu holds only its
            // label. The sign-in button is among _buttons and also carries a label.
            Touch sign = Button( "SignInButton", ui, B.GOOGLE_SIGN_IN ), controls = Button( "ControlsButton", ui, -1 );
            return Add<OptionsMenu>( go, "_ui", ui, "_buttons", new[] { Button( "SoundButton", ui, B.SOUND_TOGGLE ), Button( "LanguageButton", ui, B.LANGUAGE ), sign, Button( "OptionsBackButton", ui, B.BACK ) },
                "_soundToggle", SoundToggle( ui ), "_gpgButtonText", Label( "SignInText", sign, T.SIGN_IN_WITH_GOOGLE ), "_controlText", Label( "ControlsText", controls, T.CONTROLS ) );
        }

        static TrailMenu TrailMenu()
        {
            GameObject go = Obj( "TrailMenu" ), ui = Obj( "TrailUI", go, false ), preview = Obj( "TrailPreview", ui );
            Label( "Title", ui, T.SELECT_TRAIL );
            // Three channels, each with amplitude 1 and frequency 1, drive the preview's motion.
            Phaser phaser = Add<Phaser>( preview, "_channels", Enumerable.Range( 0, 3 ).Select( i => new Channel { Amplitude = 1f, Frequency = 1f } ).ToArray() );
            MegaTrailRenderer trail = Add<MegaTrailRenderer>( Obj( "Trail", preview ), "_material", Material( "Smoke" ), "_goOnStart", true );
            // The buy button starts hidden. Its price is built under it below.
            Touch buy = Button( "BuyTrail", ui, -1, false );
            // ShopButtonPrefab("Trail") registers Prefabs/Trail while this menu is being built,
            // and the menu keeps that prefab as the button it copies.
            return Add<TrailMenu>( go, "_ui", ui, "_buttonPrefab", ShopButtonPrefab( "Trail" ), "_page", Page( ui ), "_nextPage", Button( "TrailNext", ui, -1 ), "_prevPage", Button( "TrailPrev", ui, -1 ),
                "_backButton", Button( "TrailBackButton", ui, -1 ), "_buyButton", buy, "_buyButtonPrice", BuyPrice( "TrailPrice", buy ),
                "_previewText", Label( "Preview", ui, T.PREVIEW ).gameObject, "_preview", Add<TrailPreview>( preview, "_trailRenderer", trail, "_phaser", Add<TransformPhaser>( trail, "_phaser", phaser, "_mode", 1 /* MOVE */ ) ) );
        }

        /// <summary>
        /// What every scene has: the texts, the sound clips, the screen watcher.
        /// </summary>
        static void Common( string scene )
        {
            // Every scene builder calls this first, so the texts, sound and align manager are
            // roots that End turns on with the rest.
            Host.Log( "scene loaded: " + scene );
            Texts();
            // Twelve clips, each 22050 samples of mono at 44100 Hz, which is half a second of
            // sound.
            Add<SoundManager>( Obj( "Sound" ), "_clips", Enumerable.Range( 0, 12 ).Select( i => AudioClip.Create( "clip" + i, 22050, 1, 44100, false ) ).ToArray() );
            Add<AlignManager>( Obj( "AlignManager" ) );
        }

        static void Splash()
        {
            // Each scene builder ends with End, so every root made while it ran turns on at once.
            Common( SPLASH );
            GameObject go = Obj( "Splash" );
            Cam( "SplashCamera", go, true );
            // The skip and login buttons start hidden. _levelToLoad names the menu scene.
            Add<SplashManager>( go, "_loadingText", Label( "LoadingText", go, T.NONE ), "_skipButton", Button( "SkipButton", go, 0, false ), "_loginButton", Button( "LoginButton", go, 0, false ),
                "_levelToLoad", MENU, "_sync", Add<GPGSyncData>( Obj( "GPGSync" ) ), "_syncScore", Add<GPGScoreReporter>( Obj( "ScoreReporter" ) ) );
            Add<SceneStart>( go );
            End();
        }

        static void Menu()
        {
            Common( MENU );
            // The main camera is a perspective camera; the UI and loading cameras are
            // orthographic.
            Camera cam = Cam( "MainCamera", null, false ), ui = Cam( "UICamera", null, true ), loading = Cam( "LoadingCamera", null, true );
            cam.tag = "MainCamera";
            GameObject spots = Obj( "CameraSpots" );
            // Seven spots named after CAMERA_POSITION values 0 to 6. Spot i sits at (10 * i, 0,
            // -10), so spot 3 is at (30, 0, -10).
            Transform[] targets = Enumerable.Range( 0, 7 ).Select( i => Spot( ((CAMERA_POSITION)i).ToString(), spots, i * 10f, 0, -10f ) ).ToArray();
            // Every target gets a traversal time of 0.5, one per spot.
            Mover mover = Add<Mover>( Obj( "CameraMover" ), "_objectToMove", cam.transform, "Target", targets, "TraversalTime", targets.Select( t => 0.5f ).ToArray() );

            GameObject stores = Obj( "Stores" );
            PlaneStore planes = Add<PlaneStore>( Obj( "Planes", stores ) );
            CharacterStore pilots = Add<CharacterStore>( Obj( "Pilots", stores ) );
            OutfitStore outfits = Add<OutfitStore>( Obj( "Outfits", stores ) );
            PaintStore paints = Add<PaintStore>( Obj( "PaintJobs", stores ) );
            SmokeStore smokes = Add<SmokeStore>( Obj( "Smokes", stores ) );
            BackgroundStore backgrounds = Add<BackgroundStore>( Obj( "Backgrounds", stores ) );
            // One LevelStore per category, in the order Tutorial, then Diff0, each told its
            // category. LevelManager gets them as an array in that order.
            LevelStore[] levels = LEVELS.Select( l => l.category ).Distinct().Select( c => Add<LevelStore>( Obj( c, stores ), "Category", c ) ).ToArray();
            LevelManager levelManager = Add<LevelManager>( Obj( "LevelManager" ), "_levelStore", levels );

            GameObject root = Obj( "MenuRoot" );
            // Each menu's UI starts inactive, with its menu component on a sibling object under
            // MenuRoot.
            GameObject startUI = Obj( "StartMenuUI", root, false );
            Label( "Title", startUI, T.SKYWRITER_TITLE );
            StartMenu start = Add<StartMenu>( Obj( "StartMenu", root ), "_ui", startUI, "_buttons", new[] { Button( "StartButton", startUI, B.START ), Button( "SoundButton", startUI, B.TOGGLE_SOUND ) },
                "_soundToggle", SoundToggle( startUI ) );

            GameObject exitUI = Obj( "ExitConfirmUI", root, false );
            Label( "Question", exitUI, T.QUIT_MESSAGE );
            ExitConfirmMenu exit = Add<ExitConfirmMenu>( Obj( "ExitConfirm", root ), "_ui", exitUI, "_buttons", new[] { Button( "YesButton", exitUI, B.YES ), Button( "NoButton", exitUI, B.NO ) } );

            // The hub bar; each button shows once the tutorial reaches its step.
            GameObject barUI = Obj( "MenuBarUI", root, false ), drawer = Obj( "GoogleDrawer", barUI );
            SlideBar slideBar = Add<SlideBar>( drawer );
            (string name, B id, int step, Object parent)[] bar = { ("GoButton", B.START, 0, barUI), ("LevelButton", B.SELECT_LEVEL, 0, barUI), ("OptionsButton", B.OPTIONS, 0, barUI),
                ("GoogleButton", B.SHOW_GOOGLE_BUTTONS, 0, barUI), ("TrailButton", B.SELECT_TRAIL, 3, barUI), ("PaintButton", B.SELECT_SKIN, 4, barUI), ("PilotButton", B.CHARACTER_SHOP, 5, barUI),
                ("AchievementsButton", B.SHOW_ACHIEVEMENTS, 0, drawer), ("LeaderboardsButton", B.SHOW_LEADERBOARDS, 0, drawer), ("QuestsButton", B.SHOW_QUESTS, 0, drawer) };
            GameObject barLevel = Obj( "SelectedLevel", barUI );
            // _buttons and _tutorialStep are built from the same tuple array, so index k of one
            // matches index k of the other.
            MenuBar menuBar = Add<MenuBar>( Obj( "MenuBar", root ), "_ui", barUI, "_buttons", bar.Select( b => Button( b.name, b.parent, b.id ) ).ToArray(), "_tutorialStep", bar.Select( b => b.step ).ToArray(),
                "_smokeStore", smokes, "_outfitStore", outfits, "_paintStore", paints, "_backgroundStore", backgrounds, "_trail", Sprite( "SelectedTrail", barUI ), "_outfit", Sprite( "SelectedOutfit", barUI ),
                "_paintjob", Sprite( "SelectedPaintJob", barUI ), "_background", Sprite( "SelectedBackground", barUI ),
                "_level", Add<LevelSelectMenuItem>( barLevel, "_image", Add<SpriteRenderer>( barLevel ), "_lock", Obj( "Locked", barLevel, false ) ) );

            // The hangar: a carousel of pedestals, one a plane, and the pilot's seat of the character shop.
            GameObject hangarUI = Obj( "HangarUI", root, false ), carouselGo = Obj( "Carousel", root );
            GameObject pilotPos = Obj( "PilotPosition", root );
            // One pedestal per plane, each with a Rotator turning 30 degrees a second about y.
            Pedestal[] pedestals = PLANES.Select( ( p, i ) => Obj( "Pedestal" + N( i ), carouselGo ) )
                .Select( go => Add<Pedestal>( go, "_rotator", Add<Rotator>( Obj( "Rotator", go ), "Speed", new Vector3( 0, 30, 0 ) ) ) ).ToArray();
            GameObject bars = Obj( "SpeedBars", hangarUI );
            // Built before the carousel, which keeps a reference to it.
            CharacterMenu character = CharacterMenu( root, pilotPos, pilots, outfits );
            PlaneCarousel carousel = Add<PlaneCarousel>( carouselGo, "_pedestal", pedestals, "_planeSpecs", Text( "PlaneSpecs", hangarUI ), "_planeStore", planes, "_characterMenu", character,
                "_pilotStore", pilots, "_outfitStore", outfits, "_paintStore", paints, "TurnSpeed", 180f,
                "_planeSettings", Add<PlaneSettingsUI>( bars, "_airSpeedBar", Obj( "AirSpeed", bars ), "_turnSpeedBar", Obj( "TurnSpeed", bars ) ) );
            // The carousel moves between Front at (0, 0) and Side at (3, 0), taking 0.3 seconds
            // for each leg.
            Mover carouselMover = Add<Mover>( Obj( "CarouselMover", root ), "_objectToMove", carouselGo.transform, "Target", new[] { Spot( "Front", root, 0, 0 ), Spot( "Side", root, 3, 0 ) }, "TraversalTime", new[] { 0.3f, 0.3f } );
            Touch buyPlane = Button( "BuyPlane", hangarUI, -1, false );
            // The previous and next buttons carry IDs 0 and 1. The buy button starts hidden, with
            // its price under it.
            SelectPlane selectPlane = Add<SelectPlane>( Obj( "SelectPlane", root ), "_ui", hangarUI, "_buttons", new[] { Button( "PrevPlane", hangarUI, 0 ), Button( "NextPlane", hangarUI, 1 ) },
                "_uiCamera", ui, "_carousel", carousel, "_carouselMover", carouselMover, "_buyButton", buyPlane, "_buyButtonPrice", BuyPrice( "PlanePrice", buyPlane ) );

            GameObject paintUI = Obj( "PaintShopUI", root, false );
            Label( "Title", paintUI, T.SELECT_PAINT_JOB );
            Touch buyPaint = Button( "BuyPaint", paintUI, -1, false );
            SelectSkinMenu skins = Add<SelectSkinMenu>( Obj( "PaintShop", root ), "_ui", paintUI, "_backButton", Button( "PaintBackButton", paintUI, -1 ), "_nextPage", Button( "PaintNext", paintUI, -1 ),
                "_prevPage", Button( "PaintPrev", paintUI, -1 ), "_store", paints, "_buttonPrefab", _paintButton, "_page", Page( paintUI ), "_planeSelectMenu", selectPlane,
                "_previewText", Off( Label( "Preview", paintUI, T.PREVIEW ) ), "_buyButton", buyPaint, "_buyButtonPrice", BuyPrice( "PaintPrice", buyPaint ) );

            GameObject levelUI = Obj( "LevelSelectUI", root, false );
            Label( "Title", levelUI, T.SELECT_LEVEL );
            // The level items are copies of the Prefabs/Level prefab.
            LevelSelect levelSelect = Add<LevelSelect>( Obj( "LevelSelect", root ), "_ui", levelUI, "_levelManager", levelManager, "_itemPrefab", _levelItem, "_page", Page( levelUI ),
                "_nextPage", Button( "LevelNext", levelUI, -1 ), "_prevPage", Button( "LevelPrev", levelUI, -1 ), "_backButton", Button( "LevelBackButton", levelUI, -1 ), "_freeFormButton", Button( "FreeFormButton", levelUI, -1 ) );

            GameObject freeUI = Obj( "FreeFormUI", root, false );
            Label( "Title", freeUI, T.FREE_FORM_MODE );
            Touch buyBackground = Button( "BuyBackground", freeUI, -1, false );
            FreeFormMenu freeForm = Add<FreeFormMenu>( Obj( "FreeForm", root ), "_ui", freeUI, "_store", backgrounds, "_buttonPrefab", _backgroundButton, "_page", Page( freeUI ),
                "_buyButton", buyBackground, "_selectButton", Button( "SelectBackground", freeUI, -1 ), "_priceButton", BuyPrice( "BackgroundPrice", buyBackground ),
                "_selectLevelsButton", Button( "LevelsButton", freeUI, -1 ), "_previewSelect", Sprite( "Preview", freeUI ), "_previewBuy", Sprite( "PreviewBuy", freeUI ) );

            GameObject door = Obj( "HangarDoor", root );
            // Each side gets its own Doors object, holding two parts under the same HangarDoor
            // object.
            HangarDoor hangarDoor = Add<HangarDoor>( door, "Left", Doors( door, "Left" ), "Right", Doors( door, "Right" ) );

            GameObject money = Obj( "Money", root );
            // The title bar and syncing label start hidden, as does the free-blocks button.
            // _moneyLabel is the Money object itself.
            MenuManager menuManager = Add<MenuManager>( Obj( "MenuManager" ), "_titleBar", Off( Label( "TitleBar", root, T.SKYWRITER_TITLE ) ), "_menuRoot", root.transform, "_uiCamera", ui,
                "_startMenu", start, "_menuBar", menuBar, "_exitConfirmMenu", exit, "_selectPlaneMenu", selectPlane, "_characterMenu", character, "_skinSelectUI", skins, "_levelSelect", levelSelect,
                "_smokeStore", smokes, "_freeFormMenu", freeForm, "_testMoneyButton", Button( "FreeBlocksButton", money, -1, false ), "_moneyLabel", money,
                "_syncingIndicator", Off( Label( "Syncing", root, T.SYNCING ) ), "_hangarDoor", hangarDoor );

            GameObject main = Obj( "Main" );
            // Main is given its own GPGSyncData and GPGScoreReporter objects, separate from those
            // built for the splash scene. StoreManager sits on the Stores root.
            Add<Main>( main, "_admob", Add<Admob>( Obj( "Admob" ) ), "_cameraMover", mover, "_loadingCamera", loading, "_menuManager", menuManager, "_levelManager", levelManager,
                "_storeManager", Add<StoreManager>( stores ), "_backgroundStore", backgrounds, "_planeStore", planes, "_gpgSync", Add<GPGSyncData>( Obj( "GPGSync" ) ),
                "_gpgScoreReporter", Add<GPGScoreReporter>( Obj( "ScoreReporter" ) ), "_loadingMessage", Label( "LoadingMessage", loading, T.NONE ), "_slideBar", slideBar );
            Add<SceneStart>( main );
            End();
        }

        static CharacterMenu CharacterMenu( Object root, GameObject pilotPos, CharacterStore pilots, OutfitStore outfits )
        {
            // The pilot shop's UI starts hidden, and its buy button is built hidden with the price
            // under it.
            GameObject ui = Obj( "PilotShopUI", root, false );
            Label( "Title", ui, T.SELECT_PILOT );
            Touch buy = Button( "BuyOutfit", ui, -1, false );
            return Add<CharacterMenu>( Obj( "PilotShop", root ), "_ui", ui, "_backButton", Button( "PilotBackButton", ui, -1 ), "_buyButton", buy,
                "_priceButton", BuyPrice( "OutfitPrice", buy ), "_previewText", Off( Label( "Preview", ui, T.PREVIEW ) ), "_nextPage", Button( "OutfitNext", ui, -1 ),
                "_prevPage", Button( "OutfitPrev", ui, -1 ), "_characterStore", pilots, "_outfitStore", outfits, "_pilotPos", pilotPos.transform, "_buttonPrefab", _outfitButton, "_page", Page( ui ) );
        }

        /// <summary>
        /// One side of the hangar door: two sliding parts, a unit apart.
        /// </summary>
        static object Doors( GameObject door, string side )
        {
            // The Doors type is nested and non-public, so it is looked up by name and made with
            // Activator, where true allows a non-public constructor. The result is handed back as
            // object and set into HangarDoor's Left or Right field.
            object doors = System.Activator.CreateInstance( typeof( HangarDoor ).GetNestedType( "Doors", System.Reflection.BindingFlags.NonPublic ), true );
            // The second part sits at z 1, one unit behind the first.
            return Set( doors, "_doors", new[] { Spot( side + "Door1", door, 0, 0, 0 ), Spot( side + "Door2", door, 0, 0, 1 ) } );
        }

        static void Game()
        {
            Common( GAME );
            // The game and UI cameras are orthographic and the plane camera is a perspective one.
            // The loading-out camera starts disabled.
            Camera cam = Cam( "GameCamera", null, true ), ui = Cam( "UICamera", null, true ), planeCam = Cam( "PlaneCamera", null, false ), loadingOut = Cam( "LoadingOutCamera", null, true, false );
            cam.tag = "MainCamera";
            // An orthographic size of 2.5 shows 5 units top to bottom. The camera stands back at z
            // -10.
            cam.orthographicSize = 2.5f;
            cam.transform.position = new Vector3( 0, 0, -10 );

            GameObject stores = Obj( "Stores" );
            SmokeStore smokes = Add<SmokeStore>( Obj( "Smokes", stores ) );
            PaintStore paints = Add<PaintStore>( Obj( "PaintJobs", stores ) );
            CharacterStore pilots = Add<CharacterStore>( Obj( "Pilots", stores ) );
            OutfitStore outfits = Add<OutfitStore>( Obj( "Outfits", stores ) );
            StoreManager storeManager = Add<StoreManager>( stores );

            GameObject playerGo = Obj( "Player" );
            // The player starts 2 units below the origin, with a trigger sphere of radius 0.2.
            playerGo.transform.position = new Vector3( 0, -2, 0 );
            Add<SphereCollider>( playerGo, "isTrigger", true, "radius", 0.2f );
            PlaneControl control = Add<PlaneControl>( Obj( "PlaneControl" ) );
            Player player = Add<Player>( playerGo, "_teleportCamera", cam, "_control", control, "_storeManager", storeManager, "_paintStore", paints, "_pilotStore", pilots,
                "_outfitStore", outfits, "_trailParent", Obj( "Trails" ), "_smokeSound", Add<AudioSource>( playerGo ) );

            GameObject level = Obj( "Level" ), finish = Obj( "Finish", level );
            Add<SphereCollider>( finish, "isTrigger", true );
            FinishMarker finishMarker = Add<FinishMarker>( finish, "_particles", Add<ParticleSystem>( Obj( "Confetti", finish, false ) ), "_sprite", Add<SpriteRenderer>( finish ) );
            SmokeLevel smokeLevel = Add<SmokeLevel>( level );
            // The grid gets the balloon prefab that Prefabs built, along with the level, player,
            // finish marker and tile renderer.
            SmokeGrid grid = Add<SmokeGrid>( level, "_level", smokeLevel, "_player", player, "_balloonPrefab", _balloon, "_finish", finishMarker,
                "_renderer", Add<TileRenderer>( Obj( "Tiles", level ), "_camera", cam, "_material", Material( "Tiles" ) ) );

            GameObject controls = Obj( "Controls" ), directUI = Obj( "DirectUI", controls, false ), stickUI = Obj( "StickUI", controls, false );
            Rudder rudder = Add<Rudder>( controls, "_control", control );
            // Both control UIs start hidden. ControlSwitcher holds both sets, direct buttons and
            // the stick rudder.
            ControlSwitcher switcher = Add<ControlSwitcher>( controls, "_directUI", directUI, "_stickUI", stickUI,
                "_direct", Add<DirectControls>( directUI, "_control", control, "_leftButton", Button( "LeftButton", directUI, -1 ), "_rightButton", Button( "RightButton", directUI, -1 ) ),
                "_rudder", Add<RudderInput>( Obj( "Rudder", controls ), "_uiCamera", ui, "_worldCamera", cam, "_rudder", rudder, "_plane", playerGo, "_targetPos", Obj( "Target", stickUI ),
                    "_stickPos", Obj( "Stick", stickUI ), "_hatPos", Obj( "Hat", stickUI ), "_debugLine", Add<LineRenderer>( Obj( "DebugLine", controls ) ) ) );

            // The screens over the game: intro, hud, results, pause, share.
            GameObject root = Obj( "MenuRoot" );
            GameObject intro = Obj( "Intro", root, false ), hud = Obj( "HUD", root, false ), freeHud = Obj( "FreeFormHUD", root, false ), time = Obj( "Time", root, false );
            GameObject money = Obj( "Money", root, false ), shareUI = Obj( "ShareUI", root, false ), tutorial = Obj( "TutorialPanel", root, false );
            // Button IDs 0 to 5 in order, except that ShareAgainButton reuses 4, the same ID as
            // ShareButton.
            Touch[] buttons = { Button( "PauseButton", hud, 0 ), Button( "SmokeButton", hud, 1 ), Button( "GoButton", intro, 2 ), Button( "TrailsButton", hud, 3 ), Button( "ShareButton", hud, 4 ),
                Button( "ShareDoneButton", shareUI, 5 ), Button( "ShareAgainButton", shareUI, 4 ) };
            GameObject hardUI = Obj( "HardLevel", root, false );

            GameObject gameRoot = Obj( "GameRoot" );
            // GameRoot holds every part of the game scene that has been built so far. Its menus
            // are built inline, all under MenuRoot.
            Add<GameRoot>( gameRoot, "_storeManager", storeManager, "_smokeStore", smokes, "_smokeSwitcher", Add<SmokeSwitcher>( Obj( "SmokeSwitcher" ), "_smokeStore", smokes, "_player", player ),
                "_menuRoot", root.transform, "_backgroundSelector", Add<BackgroundSelector>( Obj( "Background" ), "_backgroundSprite", Sprite( "BackgroundSprite", cam ) ),
                "_loading", Add<LoadingGameCamera>( Obj( "Loading" ), "_playerPos", playerGo.transform, "_planeCamera", planeCam, "_clouds", Add<ParticleSystem>( Obj( "Clouds", root, false ) ), "_player", player ),
                "_tutorialMessage", Label( "TutorialText", tutorial, T.NONE ), "_tutorialControlMessage", Off( Label( "ControlsHelp", root, T.DIRECT_CONTROLS_HELP ) ),
                "_smokeOnGraphics", Obj( "SmokeOn", hud, false ), "_smokeOffGraphics", Obj( "SmokeOff", hud ), "_accuracyProgress", AccuracyUI( root ),
                "_screenshot", Add<ScreenShot>( Obj( "ScreenShot" ), "_mat", Material( "Drawing" ) ), "_timeContainer", time, "_time", Text( "TimeText", time ), "_timeShadow", Text( "TimeShadow", time ),
                "_hardLevel", Add<LevelSelectMenuItem>( hardUI, "_image", Sprite( "Drawing", hardUI ), "_lock", Obj( "Locked", hardUI, false ) ),
                "_finishMarker", finishMarker, "_buttons", buttons, "_intro", intro, "_hud", hud, "_freeFormHud", freeHud, "_moneyContainer", money, "_uiCamera", ui, "_loadingOutCamera", loadingOut,
                "_shareMenu", Add<ShareMenu>( Obj( "ShareMenu", root ), "_nativeShare", Add<NativeShare>( Obj( "NativeShare" ) ), "_ui", shareUI ),
                "_pauseMenu", PauseMenu( root ), "_completeMenu", CompleteMenu( root ), "_failedMenu", FailedMenu( root ), "_finalResultMenu", FinalMenu( root ),
                "_game", grid, "_level", smokeLevel, "_player", player, "_controlSwitcher", switcher, "_scoreReporter", Add<GPGScoreReporter>( Obj( "ScoreReporter" ) ) );
            Add<SceneStart>( gameRoot );
            End();
        }

        static AccuracyProgressUI AccuracyUI( Object root )
        {
            GameObject go = Obj( "Accuracy", root ), ui = Obj( "AccuracyUI", go, false ), container = Obj( "AccuracyText", ui );
            // The accuracy text and shadow share one container; the two flags each carry an
            // Animation.
            return Add<AccuracyProgressUI>( go, "_ui", ui, "_textBox", Text( "Accuracy", container ), "_textShadow", Text( "AccuracyShadow", container ), "_progressBar", Obj( "Bar", ui ).transform,
                "_accuracyContainer", container, "_flag", Add<Animation>( Obj( "Flag", ui ) ), "_starFlag", Add<Animation>( Obj( "StarFlag", ui ) ), "_progressSound", Add<AudioSource>( go ) );
        }

        static PauseMenu PauseMenu( Object root )
        {
            GameObject ui = Obj( "PauseUI", root, false );
            Label( "Title", ui, T.PAUSE );
            return Add<PauseMenu>( Obj( "PauseMenu", root ), "_ui", ui, "_soundToggle", SoundToggle( ui ), "_gpgButtonText", Label( "SignInText", ui, T.SIGN_IN_WITH_GOOGLE ),
                "_buttons", new[] { Button( "ResumeButton", ui, B.RESUME ), Button( "RestartButton", ui, B.RESTART ), Button( "MainMenuButton", ui, B.MAIN_MENU ), Button( "LanguageButton", ui, B.LANGUAGE ), Button( "SoundButton", ui, B.SOUND_TOGGLE ) } );
        }

        static LevelCompleteMenu CompleteMenu( Object root )
        {
            GameObject ui = Obj( "CompleteUI", root, false ), bonus = Obj( "Bonus", ui, false ), score = Obj( "Score", ui, false );
            GameObject timeStars = Obj( "TimeStars", ui, false ), timeRewards = Obj( "TimeRewards", ui, false ), bonusStars = Obj( "BonusStars", bonus, false ), bonusRewards = Obj( "BonusRewards", bonus, false );
            // The pairs are gathered into one array first. An object[] passed to Add fills its
            // params parameter directly.
            object[] fields = { "_ui", ui, "_showDrawingButton", Button( "DrawingButton", ui, -1 ),
                "_buttons", new[] { Button( "CompleteRestart", ui, B.RESTART ), Button( "CompleteContinue", ui, B.CONTINUE ), Button( "CompleteShare", ui, B.SHARE ) },
                "_timeLine", Obj( "TimeLine", ui ).transform, "_bonusLine", Obj( "BonusLine", bonus ).transform, "_scoreLine1", Obj( "ScoreLine1", score ).transform, "_scoreLine2", Obj( "ScoreLine2", score ).transform,
                "_bonus", bonus, "_scoreContainer", score, "_timeStarContainer", timeStars, "_timeRewardContainer", timeRewards, "_bonusStarContainer", bonusStars, "_bonusRewardContainer", bonusRewards,
                "_time", Text( "Time", ui ), "_timeShadow", Text( "TimeShadow", ui ), "_starTime", Text( "StarTime", ui ), "_starTimeShadow", Text( "StarTimeShadow", ui ),
                "_bonusItems", Text( "BonusItems", bonus ), "_bonusItemsShadow", Text( "BonusItemsShadow", bonus ), "_accuracyPercentage", Text( "Accuracy", score ), "_accuracyPercentageShadow", Text( "AccuracyShadow", score ),
                "_score", Text( "ScoreText", score ), "_scoreShadow", Text( "ScoreShadow", score ),
                "_timeStar", Obj( "TimeStar", timeStars ), "_timeNoStar", Obj( "TimeNoStar", timeStars ), "_timeReward", Label( "TimeReward", timeRewards, T.TIME ).gameObject,
                "_bonusItemStar", Obj( "BonusStar", bonusStars ), "_bonusItemNoStar", Obj( "BonusNoStar", bonusStars ), "_bonusItemsReward", Label( "BonusReward", bonusRewards, T.BONUS_ITEMS ).gameObject,
                "_accuracyStar", Obj( "AccuracyStar", score ), "_accuracyNoStar", Obj( "AccuracyNoStar", score ), "_accuracyReward", Label( "AccuracyReward", score, T.ACCURACY ).gameObject };
            // All the containers above start hidden, inside a CompleteUI that is hidden too.
            return Add<LevelCompleteMenu>( Obj( "CompleteMenu", root ), fields );
        }

        static ContractFailedMenu FailedMenu( Object root )
        {
            GameObject ui = Obj( "FailedUI", root, false );
            // Retry restarts the level and FailedContinue continues, reusing the menu button ids.
            return Add<ContractFailedMenu>( Obj( "FailedMenu", root ), "_ui", ui, "_buttons", new[] { Button( "RetryButton", ui, B.RESTART ), Button( "FailedContinue", ui, B.CONTINUE ) } );
        }

        /// <summary>
        /// The final drawing; its buttons carry the game's own ids (share 4, back 5).
        /// </summary>
        static FinalResultMenu FinalMenu( Object root )
        {
            GameObject ui = Obj( "DrawingUI", root, false );
            // Both buttons sit under DrawingUI, which starts hidden.
            return Add<FinalResultMenu>( Obj( "FinalResult", root ), "_ui", ui, "_buttons", new[] { Button( "DrawingShare", ui, 4 ), Button( "DrawingBack", ui, 5 ) } );
        }
    }
}
