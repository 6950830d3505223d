using System.Reflection;
using SkyWriter;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    public class AnalysisTests
    {
        static void Set( object target, string field, object value )
        {
            FieldInfo info = target.GetType().GetField( field, BindingFlags.Instance | BindingFlags.NonPublic );
            info.SetValue( target, value );
        }

        [Fact]
        public void DebugGridMarksItsCubesAndAnalyzeQuadTakesTheMaterialOfItsMode()
        {
            Host.Reset();
            Material black = new Material( (Shader)null ), white = new Material( (Shader)null ), point = new Material( (Shader)null );
            DebugCube cube = new GameObject( "cube" ).AddComponent<DebugCube>();
            Set( cube, "_renderer", cube.gameObject.AddComponent<MeshRenderer>() );
            Set( cube, "_black", black );
            Set( cube, "_white", white );
            Set( cube, "_point", point );
            DebugGrid grid = new GameObject( "grid" ).AddComponent<DebugGrid>();
            Set( grid, "_debugCubePrefab", cube );

            grid.SetLevel( new[] { 0, 1, 2, 3, 0, 1 }, 3, 2, 2f, new Vector3( 10, 0, 0 ) );
            Host.Frame();

            DebugCube[] cubes = grid.GetComponentsInChildren<DebugCube>();
            Assert.Equal( 6, cubes.Length );
            Assert.Equal( new Vector3( 7, -2, 0 ), cubes[0].transform.position );
            Assert.Equal( new Vector3( 9, 0, 0 ), cubes[4].transform.position );
            Material[] marked = { null, point, black, black, null, point };
            for( int i = 0; i < 6; ++i )
                Assert.Same( marked[i], cubes[i].GetComponent<MeshRenderer>().sharedMaterial );

            AnalyzeQuad quad = new GameObject( "quad" ).AddComponent<AnalyzeQuad>();
            MeshRenderer look = quad.gameObject.AddComponent<MeshRenderer>();
            Set( quad, "_renderer", look );
            Set( quad, "_neutral", white );
            Set( quad, "_wrong", black );
            Set( quad, "_right", point );
            quad.SetPos( new Vector3( 1, 2, 0 ), AnalyzeQuad.MODE.RIGHT );
            Assert.Same( point, look.sharedMaterial );
            Assert.Equal( new Vector3( 1, 2, 0 ), quad.transform.position );
            quad.SetPos( Vector3.zero, AnalyzeQuad.MODE.WRONG );
            Assert.Same( black, look.sharedMaterial );
            quad.SetPos( Vector3.zero, AnalyzeQuad.MODE.NEUTRAL );
            Assert.Same( white, look.sharedMaterial );
        }
    }
}
