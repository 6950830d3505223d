// The game's host: does what the engine's player does (builds the scenes, starts the splash scene,
// runs frames, feeds input) and reads typed commands, one a line, from standard input or a file.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Ixrito.Persistence;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;

namespace SkyWriterHost
{
    public static class Program
    {
        // Input is followed by this much time, so that the game answers it before the next command.
        const float ANSWER = 0.1f;
        /// <summary>
        /// Printed once at start and used as the error message when a command's first word is
        /// unknown.
        /// </summary>
        const string HELP = "commands: wait SECONDS | tap NAME | press NAME | release NAME | key KEY | send NAME METHOD [ARG] | show | quit";

        public static int Main( string[] args )
        {
            // A file path as the first argument replaces standard input. Reading stops at the end
            // of that file.
            TextReader input = args.Length > 0 ? new StreamReader( args[0] ) : Console.In;
            // The save and settings are kept from one start to the next, as on the phone.
            string data = Environment.GetEnvironmentVariable( "SKYWRITER_DATA" );
            // Without SKYWRITER_DATA, the data folder is SkyWriter under the user's local
            // application data.
            Host.Reset( string.IsNullOrEmpty( data ) ? Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ), "SkyWriter" ) : data );
            // Every log line from the game is indented by two spaces, so it stands apart from the
            // echoed "> " commands.
            Host.Log = line => Console.WriteLine( "  " + line );
            // Register must come before Start: it registers the scene builders and builds all
            // prefabs, which the scenes refer to.
            Scenes.Register();
            Scenes.Start();
            Console.WriteLine( HELP );

            string line;
            // The loop ends when the game asks to quit, when input runs out, or on the quit
            // command.
            while( !Host.QuitRequested && (line = input.ReadLine()) != null )
            {
                line = line.Trim();
                // Blank lines and lines that start with # are skipped, so a command file can carry
                // notes.
                if( line.Length == 0 || line.StartsWith( "#" ) )
                    continue;
                Console.WriteLine( "> " + line );
                if( line == "quit" )
                    break;
                try
                {
                    // Empty entries are dropped, so "tap  StartButton" with two spaces still
                    // splits into ["tap", "StartButton"].
                    Run( line.Split( ' ', StringSplitOptions.RemoveEmptyEntries ) );
                }
                catch( Exception e ) when( e is ArgumentException || e is FormatException || e is IndexOutOfRangeException )
                {
                    Console.WriteLine( "  ? " + e.Message );
                }
            }
            if( Host.QuitRequested )
                Console.WriteLine( "application quit" );
            return 0;
        }

        static void Run( string[] c )
        {
            switch( c[0] )
            {
            case "wait":
                // Parsing uses the invariant culture, so "wait 1.5" always means one and a half
                // seconds, whatever the machine's locale.
                Host.Run( float.Parse( c[1], CultureInfo.InvariantCulture ) );
                break;
            case "tap":
                Host.Click( Button( c[1] ) );
                Host.Run( ANSWER );
                break;
            case "press":
                Host.Press( Button( c[1] ) );
                Host.Run( ANSWER );
                break;
            case "release":
                Host.Release( Button( c[1] ) );
                Host.Run( ANSWER );
                break;
            case "key":
                // Enum.Parse throws ArgumentException for an unknown key name, which the loop
                // reports.
                KeyCode key = Enum.Parse<KeyCode>( c[1] );
                Host.SetKey( key, true );
                // The key is held down for exactly one frame, then released before the answer time
                // runs.
                Host.Frame();
                Host.SetKey( key, false );
                Host.Run( ANSWER );
                break;
            case "send":
                // A missing METHOD word makes c[2] throw IndexOutOfRangeException. A fourth word
                // becomes the message's single argument.
                GameObject go = GameObject.Find( c[1] ) ?? throw new ArgumentException( "no object " + c[1] );
                go.SendMessage( c[2], c.Length > 3 ? Arg( c[3] ) : null );
                Host.Run( ANSWER );
                break;
            case "show":
                Show();
                break;
            default:
                throw new ArgumentException( HELP );
            }
        }

        static object Arg( string s )
        {
            // The order matters. "3" becomes int 3 and "3.5" becomes float 3.5. "1e3" fails as an
            // int and becomes 1000f. "true" becomes a bool, and anything else stays a string.
            if( int.TryParse( s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i ) )
                return i;
            if( float.TryParse( s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f ) )
                return f;
            return bool.TryParse( s, out bool b ) ? b : s;
        }

        /// <summary>
        /// A visible button by its object's name; NAME:ID picks one of several with the same name.
        /// </summary>
        public static GameObject Button( string name )
        {
            // "Level:2" splits into ["Level", "2"] and matches a Touch named Level whose ID is 2.
            // A bare name takes the first match found.
            string[] p = name.Split( ':' );
            // FindObjectsOfType returns only active objects, so a hidden button is never found.
            Ixrito.UI.Touch touch = Object.FindObjectsOfType<Ixrito.UI.Touch>()
                .FirstOrDefault( t => Name( t ) == p[0] && (p.Length == 1 || t.ID.ToString() == p[1]) );
            return touch != null ? touch.gameObject : throw new ArgumentException( "no visible button " + name );
        }

        static string Name( Component c )
        {
            // Drops "(Clone)" so that copies made from prefabs answer to the prefab's name.
            return c.name.Replace( "(Clone)", "" );
        }

        static void Show()
        {
            Console.WriteLine( "  scene: " + SceneManager.GetActiveScene().name );
            // TextMeshes whose text is blank or only spaces are left out of the listing.
            var texts = Object.FindObjectsOfType<TextMesh>().Where( t => t.text.Trim().Length > 0 );
            Console.WriteLine( "  texts: " + string.Join( " | ", texts.Select( t => Name( t ) + "=" + t.text.Replace( "\n", " " ) ) ) );
            var buttons = Object.FindObjectsOfType<Ixrito.UI.Touch>();
            // A name shared by more than one button gets ":ID" added, so each printed name can be
            // typed back into tap or press.
            Console.WriteLine( "  buttons: " + string.Join( " ", buttons.Select( t => buttons.Count( b => Name( b ) == Name( t ) ) > 1 ? Name( t ) + ":" + t.ID : Name( t ) ) ) );
            SyncData data = PersistenceManager<SyncData>.Data;
            // With no save data loaded yet, only the scene, texts and buttons are printed.
            if( data == null )
                return;
            Console.WriteLine( "  blocks: " + data.Blocks + ", tutorial step: " + data.Tutorial.Step );
            Console.WriteLine( "  choices: level " + LocalData.SelectedLevel + ", plane " + PersistentData.PlaneModel
                + " (paint " + data.GetSkin( PersistentData.PlaneModel ) + "), pilot " + PersistentData.SelectedPilot
                + " (outfit " + data.GetOutfit( PersistentData.SelectedPilot ) + "), trail " + PersistentData.Trail
                + ", background " + LocalData.SelectedBackground + ", controls " + PersistentData.ControlMode );
        }
    }
}
