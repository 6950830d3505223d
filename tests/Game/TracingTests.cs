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
            Assert.Equal( SmokeLevel.DRAWING, cells[1 * 10 + 2] );
            Assert.Equal( SmokeLevel.DRAWING, cells[3 * 10 + 5] );
            Assert.Equal( 0, cells[1 * 10 + 1] );
            Assert.Equal( 0, cells[1 * 10 + 9] );
            Assert.Equal( 7, System.Array.FindAll( cells, c => c != 0 ).Length );
            Assert.Equal( new[] { 1 }, level.BonusItemX );
            Assert.Equal( new[] { 1 }, level.BonusItemY );
            Assert.Equal( 9, level.FinishX );
            Assert.Equal( 1, level.FinishY );
            Assert.Equal( 0f, level.Accuracy() );
            Assert.Equal( 0f, level.Completion() );

            // Smoke over the whole row: 6 drawing cells hit, 4 cells smoked off the drawing and one
            // drawing cell missed. Cells off the grid are ignored.
            for( int x = -2; x < 12; ++x )
                level.Mark( x, 1 );
            level.Mark( 2, 1 );
            level.Mark( 0, 4 );
            Assert.Equal( SmokeLevel.DRAWING | SmokeLevel.SMOKE, cells[1 * 10 + 2] );
            Assert.Equal( SmokeLevel.SMOKE, cells[1 * 10 + 0] );
            Assert.Equal( 6f / 11f, level.Accuracy(), 5 );
            Assert.Equal( 6f / 7f, level.Completion(), 5 );
        }
    }
}
