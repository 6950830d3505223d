/*
 * Builds a CurveLine on a ten-point LineRenderer between two bare transforms. It checks that the
 * points run evenly along x from start to end, sit on the straight slope plus a sine bow scaled by
 * Amplitude, and are copied into the line renderer.
 */
using SkyWriterHost;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    public class CurveTests
    {
        [Fact]
        public void CurveLineBowsTheLineBetweenItsEnds()
        {
            Host.Reset();
            CurveLine curve = new GameObject( "curve" ).AddComponent<CurveLine>();
            LineRenderer line = curve.gameObject.AddComponent<LineRenderer>();
            line.positionCount = 10;
            Build.Set( curve, "_line", line );
            curve.StartPos = new GameObject( "start" ).transform;
            curve.EndPos = new GameObject( "end" ).transform;
            curve.EndPos.position = new Vector3( 9, 3, 0 );
            curve.Amplitude = -2f;

            curve.Init();
            curve.Recalc();

            Assert.Equal( 9f, curve.Distance );
            Assert.Equal( Vector3.zero, curve.GetPos( 0 ) );
            Assert.Equal( 9f, curve.GetPos( 9 ).x, 4 );
            Assert.Equal( 3f, curve.GetPos( 9 ).y, 4 );
            // Each step is one unit along x, on the slope plus the sine bow.
            Assert.Equal( 1f + Mathf.Sin( 3 * Mathf.PI / 9 ) * -2f, curve.GetPos( 3 ).y, 4 );
            Assert.Equal( curve.GetPos( 3 ), line.GetPosition( 3 ) );
            // x = 4.5 falls between points: the slope gives 4.5 × 3 / 9 = 1.5, and sin(π · 4.5 /
            // 9) = 1 adds the whole amplitude, −2.
            Assert.Equal( 1.5f - 2f, curve.GetY( 4.5f ), 4 );
            // Index 10 is past the ten points and reads as zero.
            Assert.Equal( Vector3.zero, curve.GetPos( 10 ) );

            // An end to the left of the start: the points run left to it.
            curve.EndPos.position = new Vector3( -9, 3, 0 );
            curve.Recalc();
            // With the end at x = −9 the step is −1, so point 3 sits at x = −3.
            Assert.Equal( -3f, curve.GetPos( 3 ).x, 4 );
            Assert.Equal( -9f, curve.GetPos( 9 ).x, 4 );
        }
    }
}
