/*
 * Loads the Test_Line bitmap into a SmokeLevel and checks its cells, bonus and finish positions,
 * and the accuracy and completion scores from marking cells with smoke. It then builds a full
 * level from that bitmap with markers, a balloon, a finish and a tile renderer. Flying the player
 * across it, it checks the tiles drawn, where items are placed, the marker order and the final
 * scores.
 */
using Ixrito.Graphics.SpriteAnimation;
using Ixrito.Graphics.TileEngine;
using Ixrito.Persistence;
using SkyWriter;
using SkyWriterHost;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    public class TracingTests
    {
        // Test_Line (10 x 4): a drawing line over cells 2..7 of row 1 and one cell at (5, 3), a green
        // balloon at (1, 1) and the red finish at (9, 1).
        static SmokeLevel LoadTestLine()
        {
            SmokeLevel level = new GameObject( "level" ).AddComponent<SmokeLevel>();
            level.Load( Resources.Load<Texture2D>( "Levels/Bitmaps/Test_Line" ) );
            return level;
        }

        [Fact]
        public void SmokeLevelReadsTheBitmapAndScoresTheSmokeAgainstTheDrawing()
        {
            Host.Reset();
            SmokeLevel level = LoadTestLine();

            Assert.Equal( 10, level.Width );
            Assert.Equal( 4, level.Height );
            int[] cells = level.GetLevel();
            // Cells are stored row by row: (x, y) is at y × 10 + x, so 12 is (2, 1) and 35 is (5,
            // 3).
            Assert.Equal( SmokeLevel.DRAWING, cells[1 * 10 + 2] );
            Assert.Equal( SmokeLevel.DRAWING, cells[3 * 10 + 5] );
            // The balloon's and finish's cells read 0; their places come out as BonusItemX/Y and
            // FinishX/Y instead.
            Assert.Equal( 0, cells[1 * 10 + 1] );
            Assert.Equal( 0, cells[1 * 10 + 9] );
            Assert.Equal( 7, System.Array.FindAll( cells, c => c != 0 ).Length );
            Assert.Equal( new[] { 1 }, level.BonusItemX );
            Assert.Equal( new[] { 1 }, level.BonusItemY );
            Assert.Equal( 9, level.FinishX );
            Assert.Equal( 1, level.FinishY );
            // With nothing smoked, both scores are 0.
            Assert.Equal( 0f, level.Accuracy() );
            Assert.Equal( 0f, level.Completion() );

            // Smoke over the whole row: 6 drawing cells hit, 4 cells smoked off the drawing and one
            // drawing cell missed. Cells off the grid are ignored.
            for( int x = -2; x < 12; ++x )
                level.Mark( x, 1 );
            // Marking (2, 1) a second time changes no count, and (0, 4) is past the last row.
            level.Mark( 2, 1 );
            level.Mark( 0, 4 );
            Assert.Equal( SmokeLevel.DRAWING | SmokeLevel.SMOKE, cells[1 * 10 + 2] );
            Assert.Equal( SmokeLevel.SMOKE, cells[1 * 10 + 0] );
            // Accuracy is 6 hits over the 10 smoked cells plus the 1 drawing cell missed;
            // completion is the 6 hits over all 7 drawing cells.
            Assert.Equal( 6f / 11f, level.Accuracy(), 5 );
            Assert.Equal( 6f / 7f, level.Completion(), 5 );
        }

        /// <summary>
        /// Builds a trigger marker under the level at local x, on row 1, with the text and sphere
        /// Marker uses.
        /// </summary>
        static Marker Marker( Transform level, float x )
        {
            Marker marker = Wiring.Make<Marker>( "marker", level );
            // With 4 rows of 0.175 centred on 0, row 1's centre is (1 − 2 + 0.5) × 0.175 =
            // −0.0875.
            marker.transform.localPosition = new Vector3( x, -0.0875f, 0 );
            marker.gameObject.AddComponent<SphereCollider>().radius = 0.05f;
            marker.GetComponent<SphereCollider>().isTrigger = true;
            Build.Set( marker, "_text", marker.gameObject.AddComponent<TextMesh>(), "_sphere", Wiring.Make<Transform>( "sphere", marker.transform ) );
            return marker;
        }

        [Fact]
        public void FlyingTheCourseWithSmokeMarksTheGridAndCompletesAfterTheMarkersInOrder()
        {
            Host.Reset();
            Player player = new PlayerTests().Player();
            // A 0.1 box gives the player a body for the trigger colliders placed below.
            player.gameObject.AddComponent<BoxCollider>().size = new Vector3( 0.1f, 0.1f, 0.1f );

            // The level's prefab: Test_Line's settings with markers 1 (cell 6) and 2 (cell 3) of the
            // row the drawing is on, the grid centred on (0, 0) with 0.175 per cell.
            LevelSettings settings = Wiring.Make<LevelSettings>( "Level001" );
            settings.BitmapName = "Test_Line";
            // With 10 columns, cell x's centre is (x − 4.5) × 0.175, so cell 6 is 0.2625 and cell
            // 3 is −0.2625. The test expects markers numbered in the order made.
            Marker( settings.transform, 0.2625f );
            Marker( settings.transform, -0.2625f );
            Host.RegisterResource( "Levels/Diff0/Level001", settings.gameObject );
            // SessionData.Settings points at this prefab, which is also registered as the Diff0
            // Level001 resource.
            SessionData.Settings = settings;

            Balloon balloon = Wiring.Make<Balloon>( "balloon" );
            balloon.gameObject.layer = Layers.LEVEL_ITEMS;
            balloon.gameObject.AddComponent<SphereCollider>().radius = 0.05f;
            balloon.GetComponent<SphereCollider>().isTrigger = true;
            SimpleAnimation pop = balloon.gameObject.AddComponent<SimpleAnimation>();
            Build.Set( pop, "_frames", new Sprite[0] );
            Build.Set( balloon, "_animation", pop );
            Host.RegisterResource( "Balloon", balloon.gameObject );
            FinishMarker finish = Wiring.Make<FinishMarker>( "finish" );
            finish.gameObject.AddComponent<BoxCollider>().isTrigger = true;

            TileRenderer tiles = Wiring.Make<TileRenderer>( "tiles" );
            // This is the camera PlayerTests.Player created under the name camera.
            Build.Set( tiles, "_camera", GameObject.Find( "camera" ).GetComponent<Camera>(), "_material", new Material( (Shader)null ) );
            SmokeLevel level = Wiring.Make<SmokeLevel>( "level" );
            SmokeGrid game = Wiring.Make<SmokeGrid>( "game" );
            Build.Set( game, "_level", level, "_renderer", tiles, "_player", player, "_balloonPrefab", balloon, "_finish", finish );
            bool complete = false;
            game.OnComplete += () => complete = true;

            game.Go();
            // Bonus items are hidden before the level is ready; the balloon is still made, but
            // inactive.
            game.ShowBonusItems( false );
            Assert.True( Host.RunUntil( player.IsReady, 2 ) );
            Host.Run( 0.1f );

            // The drawing's 7 cells as guide tiles, the balloon and the finish on their cells.
            Assert.Equal( 7 * 4, Host.Drawn.Count );
            Balloon shown = game.GetComponentInChildren<Balloon>( true );
            Assert.False( shown.gameObject.activeSelf );
            game.ShowBonusItems( true );
            Assert.True( shown.gameObject.activeSelf );
            // Balloon at cell 1: (1 − 4.5) × 0.175 = −0.6125. Finish at cell 9: 4.5 × 0.175 =
            // 0.7875. Both sit on row 1's −0.0875.
            Assert.Equal( -0.6125f, shown.transform.position.x, 4 );
            Assert.Equal( -0.0875f, shown.transform.position.y, 4 );
            Assert.Equal( 0.7875f, finish.transform.position.x, 4 );
            Assert.Equal( -0.0875f, finish.transform.position.y, 4 );
            Marker[] markers = game.GetComponentsInChildren<Marker>();
            Assert.Equal( new[] { "1", "2" }, System.Array.ConvertAll( markers, m => m.GetComponent<TextMesh>().text ) );
            game.ShowGrid( false );
            Host.Frame();
            // Hiding the grid removes all guide tiles from the draw.
            Assert.Empty( Host.Drawn );

            // Flying right along the row passes marker 2 first (out of order), then marker 1, then
            // the finish with marker 2 still to fly: not complete yet.
            SkyWriter.Controls.PlaneControl control = player.GetComponent<SkyWriter.Controls.PlaneControl>();
            // Angle −90 flies right, opposite to the heading 90 that flies left in PlayerTests.
            control.Angle = -90;
            player.transform.position = new Vector3( -1.5f, -0.0875f, 0 );
            player.Go();
            player.PopSmoke();
            // From x = −1.5 the player passes the balloon (−0.6125), marker 2 (−0.2625), marker 1
            // (0.2625) and the finish (0.7875) before x passes 1.2.
            Assert.True( Host.RunUntil( () => player.transform.position.x > 1.2f, 3 ) );
            Assert.False( complete );
            // Marker 1 disappears when flown through; marker 2, passed before marker 1, stays.
            Assert.False( markers[0].gameObject.activeSelf );
            Assert.True( markers[1].gameObject.activeSelf );
            Assert.Equal( 1, player.BalloonsPickedUp );

            // Round the screen (wrapping at its right edge) and through marker 2 and the finish.
            Assert.True( Host.RunUntil( () => complete, 15 ) );
            Assert.False( markers[1].gameObject.activeSelf );
            // The expected scores equal those from marking all of row 1 in the bitmap test.
            Assert.Equal( 6f / 11f, level.Accuracy(), 5 );
            Assert.Equal( 6f / 7f, level.Completion(), 5 );
        }
    }
}
