/*
 * Checks where the tile renderer draws one tile and for which of two cameras. It then steps a
 * tile's animation through an atlas row. Last, it drives Marker and FinishMarker through their
 * number, pulse, death and finish effects.
 */
using System.Linq;
using Ixrito.Graphics;
using Ixrito.Graphics.TileEngine;
using SkyWriterHost;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    public class GraphicsTests
    {
        [Fact]
        public void TileRendererDrawsItsTilesCentredForItsCameraAndTheTilesAnimate()
        {
            Host.Reset();
            Camera cam = new GameObject( "cam" ).AddComponent<Camera>();
            new GameObject( "other cam" ).AddComponent<Camera>();
            TileRenderer grid = new GameObject( "grid" ).AddComponent<TileRenderer>();
            grid.transform.position = new Vector3( 1, 2, 0 );
            Build.Set( grid, "_camera", cam, "_material", new Material( (Shader)null ) );
            grid.TilesPerLine = 4;
            grid.Lines = 2;
            // RunUntil waits up to a second for IsReady before any tile is added.
            Assert.True( Host.RunUntil( grid.IsReady, 1f ) );

            grid.AddTile( 9, 3, 1, 0, -1, false, false, 0f );
            grid.Go();
            Host.Run( 0.1f );

            // One quad, drawn once (the other camera does not draw it), centred on cell (3, 1).
            Assert.Equal( 4, Host.Drawn.Count );
            Vector3 centre = Host.Drawn.Aggregate( Vector3.zero, ( s, v ) => s + v.position ) / 4;
            // With 4 columns centred on the grid's position, cell 3's centre is (3 − 2 + 0.5) =
            // 1.5 tiles right of x = 1. With 2 lines, row 1's centre is (1 − 1 + 0.5) = 0.5 tiles
            // up from y = 2.
            Assert.Equal( 1 + 1.5f * grid.TileSize, centre.x, 4 );
            Assert.Equal( 2 + 0.5f * grid.TileSize, centre.y, 4 );

            // A tile of strip 2 steps through the atlas row 2 once a frame time, then wraps.
            Tile tile = new Tile { Animation = GraphicsManager.Animation[2] };
            tile.Start( false );
            // Nine steps of 0.12 s: frames 0 to 7 use atlas entries 16 to 23, and the ninth wraps
            // back to 16 through frame % 8.
            for( int frame = 0; frame < 9; ++frame )
            {
                Assert.Same( GraphicsManager.Atlas[0][16 + frame % 8], tile.UV );
                Host.Run( 0.12f );
                tile.Animate();
            }
            Assert.Equal( 0.75f, GraphicsManager.Atlas[0][16].Top );
            // Entry 17 starts one eighth in, 0.125, one cell right of entry 16.
            Assert.Equal( 0.125f, GraphicsManager.Atlas[0][17].Left );
        }

        [Fact]
        public void MarkerNumbersPulsesAndDiesAndTheFinishAnimates()
        {
            Host.Reset();
            Marker marker = new GameObject( "marker" ).AddComponent<Marker>();
            TextMesh text = new GameObject( "text" ).AddComponent<TextMesh>();
            Transform sphere = new GameObject( "sphere" ).transform;
            Build.Set( marker, "_text", text, "_sphere", sphere );

            marker.SetNumber( 3 );
            Assert.Equal( "3", text.text );
            marker.SetNumber( 0 );
            // Zero clears the text rather than showing "0".
            Assert.Equal( "", text.text );

            marker.Pulse();
            // The pulse shrinks the sphere below 0.55 within a second, and half a second later it
            // is back at full scale.
            Assert.True( Host.RunUntil( () => sphere.localScale.x < 0.55f, 1f ) );
            Host.Run( 0.5f );
            Assert.Equal( Vector3.one, sphere.localScale );

            marker.Die();
            // Die takes effect after one frame.
            Host.Frame();
            Assert.False( marker.gameObject.activeSelf );

            FinishMarker finish = new GameObject( "finish" ).AddComponent<FinishMarker>();
            SpriteRenderer flag = finish.gameObject.AddComponent<SpriteRenderer>();
            ParticleSystem confetti = new GameObject( "confetti" ).AddComponent<ParticleSystem>();
            confetti.gameObject.SetActive( false );
            Build.Set( finish, "_sprite", flag, "_particles", confetti );
            finish.Animate();
            Assert.False( flag.enabled );
            Assert.True( confetti.gameObject.activeSelf );
        }
    }
}
