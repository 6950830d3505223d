/*
 * Tests the smoke trail renderer: points laid at a minimum spacing, width ramping from start to
 * end, colour, a cut between strokes, and clearing. It then checks a TrailPreview that replays a
 * smoke once on a phaser-driven circle for its own camera. Last, a SmokeSwitcher should hand the
 * player the trail stored under PersistentData.Trail. Host.Drawn is read as four vertices per
 * quad.
 */
using System.Linq;
using System.Reflection;
using Ixrito.Graphics;
using Ixrito.Persistence;
using Ixrito.ResourceManagement;
using SkyWriter;
using Ixrito.Tools.Motion;
using Ixrito.Tools.Phaser;
using SkyWriterHost;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    public class SmokeTests
    {
        static MegaTrailRenderer Trail( string name )
        {
            MegaTrailRenderer trail = new GameObject( name ).AddComponent<MegaTrailRenderer>();
            Build.Set( trail, "_material", new Material( (Shader)null ) );
            return trail;
        }

        /// <summary>
        /// Drawn vertices vertex and vertex + 1 are the two sides of the trail at one point, so
        /// their distance is its width there.
        /// </summary>
        static float Width( int vertex )
        {
            return Vector3.Distance( Host.Drawn[vertex].position, Host.Drawn[vertex + 1].position );
        }

        [Fact]
        public void TrailLaysPointsEveryMinVertexDistanceWideningInItsColourAndCutsOnStop()
        {
            Host.Reset();
            new GameObject( "cam" ).AddComponent<Camera>();
            MegaTrailRenderer trail = Trail( "smoke" );
            trail.StartWidth = trail.CurrentWidth = 0.2f;
            trail.EndWidth = 1.0f;
            trail.Col = Color.red;
            trail.MinVertexDistance = 0.5f;
            Host.Frame();

            trail.Go();
            // Fifty steps of 0.125, one frame each, move the trail 6.25 units.
            for( int i = 0; i < 50; ++i )
            {
                trail.transform.position += new Vector3( 0.125f, 0, 0 );
                Host.Frame();
            }
            trail.Stop();
            Host.Frame();

            // Points at 0, 0.5 ... 6 and where it stopped (6.25): 13 quads in red.
            Assert.Equal( 13 * 4, Host.Drawn.Count );
            Assert.All( Host.Drawn, v => Assert.Equal( Color.red, v.color ) );
            // Each quad begins at its own point, quad n at n × 0.5; quad 12 runs from 6 to the
            // stop point.
            for( int quad = 0; quad < 12; ++quad )
                Assert.Equal( quad * 0.5f, Host.Drawn[quad * 4].position.x, 4 );
            // Vertex 0 is the first point's edge at StartWidth 0.2; vertices 50 and 51 are the far
            // edge of quad 12, the last point, at EndWidth 1.0.
            Assert.Equal( 0.2f, Width( 0 ), 3 );
            Assert.Equal( 1.0f, Width( 12 * 4 + 2 ), 3 );

            // A new stroke after a jump is not joined to the last one.
            trail.transform.position = new Vector3( -5, 0, 0 );
            trail.Go();
            // Four steps of 0.125 from −5 reach −4.5, one spacing. That adds exactly one quad and
            // none bridging back to 6.25.
            for( int i = 0; i < 4; ++i )
            {
                trail.transform.position += new Vector3( 0.125f, 0, 0 );
                Host.Frame();
            }
            Assert.Equal( 14 * 4, Host.Drawn.Count );
            Assert.True( trail.IsOn() );

            // Clear drops both strokes, so nothing is drawn on the next frame.
            trail.Clear();
            Host.Frame();
            Assert.Empty( Host.Drawn );
        }

        [Fact]
        public void TrailPreviewReplaysASmokeOnce()
        {
            Host.Reset();
            Camera cam = new GameObject( "ui cam" ).AddComponent<Camera>();
            new GameObject( "other cam" ).AddComponent<Camera>();
            MegaTrailRenderer trail = Trail( "pen" );
            trail.transform.position = new Vector3( 0, 2, 0 );
            Build.Set( trail, "_goOnStart", true );
            Phaser phaser = trail.gameObject.AddComponent<Phaser>();
            // Two channels of amplitude 2 and frequency π, the second shifted 90, plus an empty
            // third; the test expects the pen to be moved from (0, 2) around a circle of radius 2.
            Build.Set( phaser, "_channels", new[] {
                new Channel { Amplitude = 2, Frequency = Mathf.PI },
                new Channel { Amplitude = 2, Frequency = Mathf.PI, Shift = 90 },
                new Channel() } );
            TransformPhaser mover = trail.gameObject.AddComponent<TransformPhaser>();
            Build.Set( mover, "_phaser", phaser,
                "_mode", System.Enum.ToObject( typeof( TransformPhaser ).GetNestedType( "MODE", BindingFlags.NonPublic ), 1 ) );
            TrailPreview preview = new GameObject( "preview" ).AddComponent<TrailPreview>();
            Build.Set( preview, "_trailRenderer", trail, "_phaser", mover );
            Smoke smoke = new GameObject( "smoke" ).AddComponent<Smoke>();
            smoke.Col = Color.green;
            smoke.MinVertexDistance = 0.25f;
            Host.Frame();

            // The preview is tied to the ui camera, so the second camera adds no vertices.
            preview.SetCamera( cam );
            preview.SetSmoke( smoke );
            Host.Run( 1.5f );

            // Half a circle of radius 2 drawn for the preview's camera only, then the pen stops.
            int drawn = Host.Drawn.Count;
            Assert.InRange( drawn / 4, 20, 26 );
            Assert.All( Host.Drawn, v => Assert.Equal( Color.green, v.color ) );
            Assert.Equal( -2f, trail.transform.position.y, 1 );
            Host.Run( 1f );
            // A second later nothing more has been drawn: the replay runs only once.
            Assert.Equal( drawn, Host.Drawn.Count );

            smoke.Col = Color.yellow;
            // Setting the smoke again restarts the replay, and every drawn vertex then has the new
            // colour, so the green stroke is gone.
            preview.SetSmoke( smoke );
            Host.Run( 1.5f );
            Assert.InRange( Host.Drawn.Count / 4, 20, 27 );
            Assert.All( Host.Drawn, v => Assert.Equal( Color.yellow, v.color ) );
        }

        [Fact]
        public void SmokeSwitcherGivesThePlayerTheStoredTrail()
        {
            Host.Reset();
            Player player = new PlayerTests().Player();
            // The SmokeStore goes under the stores object that PlayerTests.Player made.
            SmokeStore store = Wiring.Make<SmokeStore>( "smokes", GameObject.Find( "stores" ).transform );
            foreach( string id in new[] { "Smoke001", "Smoke002" } )
            {
                Smoke item = Wiring.Make<Smoke>( id );
                item.Lock = item.gameObject.AddComponent<ItemLock>();
                item.Lock.ID = id;
                item.Col = id == "Smoke001" ? Color.red : Color.green;
                item.StartWidth = item.EndWidth = 0.4f;
                // Each item is registered as SmokeSettings/<id>, with a lock ID equal to its name.
                Host.RegisterResource( "SmokeSettings/" + id, item.gameObject );
            }
            SmokeSwitcher switcher = Wiring.Make<SmokeSwitcher>( "switcher" );
            Build.Set( switcher, "_smokeStore", store, "_player", player );
            Assert.True( Host.RunUntil( player.IsReady, 2 ) );
            player.Go();
            Host.Frame();

            // Choosing Smoke002 and switching should give the player the green, 0.4-wide trail
            // checked below.
            PersistentData.Trail = "Smoke002";
            switcher.SwitchSmoke();
            Host.Frame();
            player.PopSmoke();
            Host.Run( 1f );

            Assert.NotEmpty( Host.Drawn );
            Assert.All( Host.Drawn, v => Assert.Equal( Color.green, v.color ) );
            Assert.Equal( 0.4f, Width( 0 ), 3 );
        }
    }
}
