/*
 * Checks the accuracy-analysis visuals. DebugGrid lays out one DebugCube per level cell, centred
 * on a point, and each cube picks a material from its cell value. AnalyzeQuad sets its material
 * and position by mode. Once its SmokeLevel holds a level, AnalyzeAccuracy steps once through each
 * cell that is on the drawing or has smoke and leaves an AnalyzeQuad on each one. Fields are wired
 * by name with Build.Set, and the materials have no shader.
 */
using Ixrito.Graphics.TileEngine;
using SkyWriter;
using SkyWriterHost;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    public class AnalysisTests
    {
        [Fact]
        public void DebugGridMarksItsCubesAndAnalyzeQuadTakesTheMaterialOfItsMode()
        {
            Host.Reset();
            Material black = new Material( (Shader)null ), white = new Material( (Shader)null ), point = new Material( (Shader)null );
            DebugCube cube = new GameObject( "cube" ).AddComponent<DebugCube>();
            // Each cube gets its renderer and the three materials it chooses among.
            Build.Set( cube, "_renderer", cube.gameObject.AddComponent<MeshRenderer>(), "_black", black, "_white", white, "_point", point );
            DebugGrid grid = new GameObject( "grid" ).AddComponent<DebugGrid>();
            Build.Set( grid, "_debugCubePrefab", cube );

            // Six values form a 3 by 2 grid of 2-unit cells centred on (10, 0, 0). The first cube
            // sits at 10 − 3 × 2 / 2 = 7 and 0 − 2 × 2 / 2 = −2; cube 4, column 1 of row 1, sits
            // at (9, 0, 0).
            grid.SetLevel( new[] { 0, 1, 2, 3, 0, 1 }, 3, 2, 2f, new Vector3( 10, 0, 0 ) );
            Host.Frame();

            DebugCube[] cubes = grid.GetComponentsInChildren<DebugCube>();
            Assert.Equal( 6, cubes.Length );
            Assert.Equal( new Vector3( 7, -2, 0 ), cubes[0].transform.position );
            Assert.Equal( new Vector3( 9, 0, 0 ), cubes[4].transform.position );
            // Value 0 leaves the material unset, 1 takes the point material, and 2 and 3 take
            // black; the grid never uses white here.
            Material[] marked = { null, point, black, black, null, point };
            for( int i = 0; i < 6; ++i )
                Assert.Same( marked[i], cubes[i].GetComponent<MeshRenderer>().sharedMaterial );

            AnalyzeQuad quad = new GameObject( "quad" ).AddComponent<AnalyzeQuad>();
            MeshRenderer look = quad.gameObject.AddComponent<MeshRenderer>();
            Build.Set( quad, "_renderer", look, "_neutral", white, "_wrong", black, "_right", point );
            // SetPos takes effect at once, with no frame: RIGHT gives the _right material, WRONG
            // _wrong and NEUTRAL _neutral.
            quad.SetPos( new Vector3( 1, 2, 0 ), AnalyzeQuad.MODE.RIGHT );
            Assert.Same( point, look.sharedMaterial );
            Assert.Equal( new Vector3( 1, 2, 0 ), quad.transform.position );
            quad.SetPos( Vector3.zero, AnalyzeQuad.MODE.WRONG );
            Assert.Same( black, look.sharedMaterial );
            quad.SetPos( Vector3.zero, AnalyzeQuad.MODE.NEUTRAL );
            Assert.Same( white, look.sharedMaterial );
        }

        [Fact]
        public void AnalyzeAccuracyWaitsForTheLevelThenStepsOnceThroughEachRelevantCell()
        {
            Host.Reset();
            SmokeLevel level = new GameObject( "level" ).AddComponent<SmokeLevel>();
            TileRenderer tiles = new GameObject( "grid" ).AddComponent<TileRenderer>();
            AnalyzeAccuracy analyze = new GameObject( "analyze" ).AddComponent<AnalyzeAccuracy>();
            Material wrong = new Material( (Shader)null ), right = new Material( (Shader)null );
            AnalyzeQuad quad = new GameObject( "quad" ).AddComponent<AnalyzeQuad>();
            Build.Set( quad, "_renderer", quad.gameObject.AddComponent<MeshRenderer>(), "_wrong", wrong, "_right", right );
            Build.Set( analyze, "_gridPos", tiles.transform, "_smokeLevel", level, "_renderer", tiles, "_quadPrefab", quad );
            int steps = 0;
            analyze.OnStep += () => ++steps;
            analyze.Go();
            // With no level loaded, the analysis must wait and make no step.
            Host.Run( 0.2f );
            Assert.Equal( 0, steps );

            // Test_Line has 7 drawing cells; smoke on one of them and on one empty cell.
            level.Load( Resources.Load<Texture2D>( "Levels/Bitmaps/Test_Line" ) );
            level.Mark( 3, 1 );
            level.Mark( 0, 0 );
            Assert.True( Host.RunUntil( analyze.IsDone, 1f ) );
            // Seven drawing cells plus the one smoked empty cell give 8 steps; (3, 1) is on the
            // drawing, so it is not counted twice.
            Assert.Equal( 8, steps );
            Assert.Equal( 8, analyze.GetSteps() );

            // A quad on each step's cell, scanned from the last cell back: right where smoke is on
            // the drawing, wrong elsewhere.
            AnalyzeQuad[] quads = analyze.GetComponentsInChildren<AnalyzeQuad>();
            Assert.Equal( 8, quads.Length );
            // The grid is centred on the origin, so cell (0, 0) sits half the level's width and
            // height, in tiles, below and left of it.
            Vector3 root = new Vector3( -tiles.TileSize * level.Width / 2, -tiles.TileSize * level.Height / 2, 0 );
            Assert.Equal( root, quads[7].transform.position );
            // Cell (0, 0) is scanned last and has smoke off the drawing, so its quad takes the
            // wrong material.
            Assert.Same( wrong, quads[7].GetComponent<MeshRenderer>().sharedMaterial );
            AnalyzeQuad onLine = System.Array.Find( quads, q => q.GetComponent<MeshRenderer>().sharedMaterial == right );
            Assert.Equal( root + new Vector3( 3, 1, 0 ) * tiles.TileSize, onLine.transform.position );
        }
    }
}
