/*
 * Saves a four-point ghost path and registers a Plane002 resource for PlaneModel 2. A Ghost should
 * wait at the path's first point in the given material. After Go it should move along the points,
 * turning to each saved rotation, and hold at the last one.
 */
using System.Collections.Generic;
using SkyWriterHost;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    public class GhostTests
    {
        /// <summary>
        /// Builds a path point at (x, y), rotated about z by angle degrees.
        /// </summary>
        static GhostPoint Point( float x, float y, float angle )
        {
            return new GhostPoint { Pos = new Vector3( x, y, 0 ), Rotation = Quaternion.Euler( 0, 0, angle ) };
        }

        [Fact]
        public void GhostReplaysThePointsOfTheSavedGhostInItsLook()
        {
            Host.Reset();
            Plane plane = Wiring.Make<Plane>( "Plane002" );
            Build.Set( plane, "_renderers", new Renderer[] { plane.gameObject.AddComponent<MeshRenderer>() } );
            Host.RegisterResource( "Planes/Plane002", plane.gameObject );
            Ghost.Save( new List<GhostPoint> { Point( 0, 0, 0 ), Point( 0, 2, 0 ), Point( 0, 4, 90 ), Point( -2, 4, 90 ) } );
            Material look = new Material( (Shader)null );
            Ghost ghost = Wiring.Make<Ghost>( "ghost" );
            ghost.transform.position = new Vector3( 5, 5, 0 );
            ghost.PlaneModel = 2;
            Build.Set( ghost, "_material", look );
            Host.Run( 0.6f );

            // Before Go it has already moved from (5, 5) to the first saved point.
            Assert.Equal( Vector3.zero, ghost.transform.position );
            Assert.Same( look, ghost.GetComponentInChildren<MeshRenderer>().sharedMaterial );

            // Half a second a point from Go, even more than one after the start: up two units,
            // turning left on the way to (0, 4), then left.
            ghost.Go();
            // A quarter second in, it is near halfway to (0, 2), about y = 1.
            Host.Run( 0.25f );
            Assert.InRange( ghost.transform.position.y, 0.5f, 1.5f );
            Host.Run( 0.5f );
            Assert.InRange( ghost.transform.position.y, 2f, 4f );
            Host.Run( 1.5f );
            Assert.InRange( ghost.transform.position.x, -2.2f, -1.9f );
            Assert.InRange( ghost.transform.position.y, 3.9f, 4.1f );
            Assert.InRange( ghost.transform.eulerAngles.z, 89f, 91f );
            Vector3 end = ghost.transform.position;
            // Past the last point the ghost stays where it ended.
            Host.Run( 0.5f );
            Assert.Equal( end, ghost.transform.position );
        }
    }
}
