using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Ixrito.Core;
using Ixrito.Core.Display;
using Ixrito.Core.Random;
using Ixrito.Core.Timers;
using Ixrito.Layer;
using Ixrito.Persistence;
using Ixrito.ResourceManagement;
using Ixrito.Tools.Debug;
using Ixrito.Tools.Motion;
using Ixrito.Tools.Phaser;
using UnityEngine;
using Xunit;
using static SkyWriterHost.Build;

namespace Tests.Core
{
    public class CoreTests
    {
        /// <summary>
        /// Each call creates its own GameObject, so components made this way never share an object;
        /// the name defaults to "go".
        /// </summary>
        static T Make<T>( string name = "go" ) where T : Component
        {
            return new GameObject( name ).AddComponent<T>();
        }

        [Fact]
        public void ResolutionSetterCapsTheLongerSideKeepingTheAspect()
        {
            Host.Reset();
            // Landscape 1920 by 1080 with no cap set: the test expects the default cap to bring
            // the longer side to 960, and the other side to 1080 × 960 / 1920 = 540.
            Host.SetScreen( 1920, 1080 );
            Make<ResolutionSetter>();
            // The checks follow directly, so one frame must be enough for the setter to apply the
            // size.
            Host.Frame();
            Assert.Equal( 960, Screen.width );
            Assert.Equal( 540, Screen.height );

            Host.Reset();
            // Portrait: now the height is the longer side, capped by MaxHeight at 800, and the
            // width keeps the aspect, 1080 × 800 / 1920 = 450.
            Host.SetScreen( 1080, 1920 );
            Make<ResolutionSetter>().MaxHeight = 800;
            Host.Frame();
            Assert.Equal( 450, Screen.width );
            Assert.Equal( 800, Screen.height );
        }

        [Fact]
        public void FloatRangeDrawsInsideItsBoundsInEitherOrder()
        {
            // There are fifty draws for each range. The second range gives Min above Max and must
            // still stay within 2 to 3, and equal bounds must return exactly that bound.
            for( int i = 0; i < 50; ++i )
            {
                float a = new FloatRange { Min = 2, Max = 3 }.GetRandomValue();
                float b = new FloatRange { Min = 3, Max = 2 }.GetRandomValue();
                Assert.InRange( a, 2f, 3f );
                Assert.InRange( b, 2f, 3f );
            }
            Assert.Equal( 4f, new FloatRange { Min = 4, Max = 4 }.GetRandomValue() );
        }

        [Fact]
        public void SoundManagerKeepsTheFlagPlaysThroughItsRingAndSkipsAClipStillPlaying()
        {
            // A fresh temporary path keeps this test's saved settings apart from other runs;
            // reusing it in the final reset is what lets the sound flag carry over.
            string path = Path.Combine( Path.GetTempPath(), Path.GetRandomFileName() );
            Host.Reset( path );
            // With nothing yet stored under the new path, sound starts on.
            Assert.True( SoundManager.IsSoundOn );
            AudioClip a = AudioClip.Create( "a", 44100, 1, 44100, false );
            AudioClip b = AudioClip.Create( "b", 44100, 1, 44100, false );
            SoundManager manager = Make<SoundManager>( "sound" );
            // With two clips, the first frame must leave the manager with two AudioSources, the
            // ring of slots that PlaySound fills in turn.
            Set( manager, "_clips", new[] { a, b } );
            Host.Frame();
            AudioSource[] sources = manager.GetComponents<AudioSource>();
            Assert.Equal( 2, sources.Length );

            // Clip 1 goes into slot 0. The repeat, passed true, is expected to be skipped because
            // clip 1 is still playing. Slot 1 therefore stays empty, and the next call, for clip
            // 0, is the one that fills it.
            SoundManager.PlaySound( 1, false );
            SoundManager.PlaySound( 1, true );
            Assert.Same( b, sources[0].clip );
            Assert.True( sources[0].isPlaying );
            Assert.Null( sources[1].clip );
            SoundManager.PlaySound( 0, true );
            Assert.Same( a, sources[1].clip );
            // Turning music off must leave the listener volume at 1; the toggle below shows that
            // the sound flag is what drives it.
            SoundManager.SetMusic( false );
            Assert.Equal( 1f, AudioListener.volume );

            SoundToggle toggle = Make<SoundToggle>( "toggle" );
            MeshRenderer on = Make<MeshRenderer>( "on" ), off = Make<MeshRenderer>( "off" );
            // The toggle shows the _on renderers while sound is on and the _off ones while it is
            // off; a frame is run after each change for it to update them.
            Set( toggle, "_on", new Renderer[] { on }, "_off", new Renderer[] { off } );
            Host.Frame();
            Assert.True( on.enabled );
            Assert.False( off.enabled );
            // Toggling turns sound off: the renderers swap, IsSoundOn turns false and the listener
            // volume drops to 0.
            toggle.Toggle();
            Host.Frame();
            Assert.False( on.enabled );
            Assert.True( off.enabled );
            Assert.False( SoundManager.IsSoundOn );
            Assert.Equal( 0f, AudioListener.volume );

            // A reset with the same path must bring back the stored off state.
            Host.Reset( path );
            Assert.False( SoundManager.IsSoundOn );
        }

        [Fact]
        public void SoundManagerStopsTheSourcesThatPlayTheClipWhateverTheirRingSlot()
        {
            Host.Reset();
            SoundManager manager = Make<SoundManager>( "sound" );
            // Three clips give three slots. Playing clips 2, 0 and 1 fills slots 0, 1 and 2 in
            // that order, so stopping clip 1 must silence slot 2 alone: playing, playing, stopped.
            Set( manager, "_clips", new[] { AudioClip.Create( "a", 44100, 1, 44100, false ), AudioClip.Create( "b", 44100, 1, 44100, false ), AudioClip.Create( "c", 44100, 1, 44100, false ) } );
            Host.Frame();
            SoundManager.PlaySound( 2 );
            SoundManager.PlaySound( 0 );
            SoundManager.PlaySound( 1 );
            SoundManager.StopSound( 1 );
            Assert.Equal( new[] { true, true, false }, System.Array.ConvertAll( manager.GetComponents<AudioSource>(), s => s.isPlaying ) );
        }

        [Fact]
        public void CooldownTimerRunsActiveThenCoolsDownThenIsReadyAgain()
        {
            Host.Reset();
            CooldownTimer timer = Make<CooldownTimer>();
            List<string> events = new List<string>();
            timer.OnReady += () => events.Add( "ready" );
            timer.OnStart += () => events.Add( "start" );
            timer.OnStop += () => events.Add( "stop" );
            // Go before Init must not start the timer or fire any event, since the event list
            // later begins with the ready raised by Init.
            timer.Go();
            Host.Frame();
            Assert.False( timer.Ready );

            // The timer is set to stay active for one second, then cool down for two.
            timer.Init( 1f, 2f );
            Host.Frame();
            Assert.True( timer.Ready );
            timer.Go();
            Host.Frame();
            Assert.True( timer.Active );
            // 1.1 s passes the one-second active time, and the next 2.1 s pass the two-second
            // cool-down, giving start, stop and ready in that order.
            Host.Run( 1.1f );
            Assert.True( timer.CoolingDown );
            Host.Run( 2.1f );
            Assert.True( timer.Ready );
            Assert.Equal( new[] { "ready", "start", "stop", "ready" }, events );

            timer.Go();
            Host.Frame();
            // Aborting while active goes straight into the cool-down; ReInitialize then makes the
            // timer ready again after one frame.
            timer.Abort();
            Host.Frame();
            Assert.True( timer.CoolingDown );
            timer.ReInitialize();
            Host.Frame();
            Assert.True( timer.Ready );
            // Aborting a timer that is already ready must not stop the next Go from running it.
            timer.Abort();
            Host.Frame();
            timer.Go();
            Host.Run( 0.5f );
            Assert.True( timer.Active );
        }

        /// <summary>
        /// Counts the calls it receives, so the test can tell which slots the master updated.
        /// </summary>
        class Slave : IUpdateSlave
        {
            public int Updates, FixedUpdates;
            public void SlaveUpdate() { Updates++; }
            public void SlaveFixedUpdate() { FixedUpdates++; }
        }

        [Fact]
        public void UpdateMasterReusesFreedSlotsGrowsByAHundredAndUpdatesEverySlave()
        {
            Host.Reset();
            UpdateMaster master = Make<UpdateMaster>();
            List<Slave> slaves = new List<Slave>();
            // 101 adds get slots 0 to 100 in order.
            for( int i = 0; i < 101; ++i )
            {
                slaves.Add( new Slave() );
                Assert.Equal( i, master.Add( slaves[i] ) );
            }
            // Freeing slot 7 makes the next Add reuse it, and the one after continues at 101. The
            // private _slaves array, read by reflection, must then be 200 long.
            master.Delete( 7 );
            Slave late = new Slave();
            Assert.Equal( 7, master.Add( late ) );
            Assert.Equal( 101, master.Add( new Slave() ) );
            Assert.Equal( 200, ((IUpdateSlave[])typeof( UpdateMaster ).GetField( "_slaves", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( master )).Length );

            // In one frame the slave that took slot 7 is updated once and the deleted one not at
            // all; at least one fixed step is expected within the frame.
            Host.Frame();
            Assert.Equal( 1, late.Updates );
            Assert.Equal( 0, slaves[7].Updates );
            Assert.Equal( 1, slaves[100].Updates );
            Assert.True( slaves[0].FixedUpdates >= 1 );
        }

        [Fact]
        public void SetSortingLayerSetsItsMeshRenderersLayerAndOrder()
        {
            Host.Reset();
            GameObject go = new GameObject( "sorted" );
            // The components are added while the object is inactive. No frame runs between
            // activation and the checks, so the layer and order must be set as the object becomes
            // active.
            go.SetActive( false );
            MeshRenderer renderer = go.AddComponent<MeshRenderer>();
            SetSortingLayer sorting = go.AddComponent<SetSortingLayer>();
            sorting.SortingLayerName = "UI";
            sorting.SortingOrder = 5;
            go.SetActive( true );
            Assert.Equal( "UI", renderer.sortingLayerName );
            Assert.Equal( 5, renderer.sortingOrder );
        }

        [Fact]
        public void ItemBankLocksUnknownIdsAndRoundTrips()
        {
            ItemBank bank = new ItemBank();
            // An id that was never unlocked counts as locked.
            Assert.True( bank.IsItemLocked( "Plane002" ) );
            bank.UnLock( "Plane002" );
            bank.UnLock( "Pilot001" );
            Assert.False( bank.IsItemLocked( "Plane002" ) );
            Assert.True( bank.IsItemLocked( "Plane003" ) );

            // Saving and loading through a memory stream must give a bank equal to the original.
            MemoryStream stream = new MemoryStream();
            bank.Save( new BinaryWriter( stream ) );
            stream.Position = 0;
            ItemBank loaded = new ItemBank();
            loaded.Load( new BinaryReader( stream ) );
            Assert.True( loaded.IsEqual( bank ) );

            // Unlocking the same ids in the other order still compares equal, while one extra id
            // breaks equality.
            ItemBank copy = new ItemBank();
            copy.UnLock( "Pilot001" );
            copy.UnLock( "Plane002" );
            Assert.True( copy.IsEqual( bank ) );
            copy.UnLock( "Plane003" );
            Assert.False( copy.IsEqual( bank ) );
            // After Replace, a later unlock in the source must not show up in the copy.
            copy.Replace( bank );
            bank.UnLock( "Plane009" );
            Assert.True( copy.IsItemLocked( "Plane009" ) );
            Assert.False( copy.IsItemLocked( "Plane002" ) );
        }

        public class ColourStore : ObjectStore<MeshRenderer>
        {
            /// <summary>
            /// The paths registered in the test add 001, 002 and so on to this prefix.
            /// </summary>
            protected override string ResourcePath { get { return "Colours/Colour"; } }
        }

        public class ShapeStore : ObjectStore<MeshRenderer>
        {
            protected override string ResourcePath { get { return "Shapes/Shape"; } }
        }

        [Fact]
        public void StoresLoadOneAFrameUntilANumberIsMissingOneStoreAfterAnother()
        {
            Host.Reset();
            // Colour003 is left out, so the colour store must stop after 002 and never reach 004.
            // Each object is named by its path so the loaded order can be checked by name.
            foreach( string path in new[] { "Colours/Colour001", "Colours/Colour002", "Colours/Colour004", "Shapes/Shape001" } )
                Host.RegisterResource( path, Make<MeshRenderer>( path ).gameObject );
            StoreManager manager = Make<StoreManager>( "stores" );
            ColourStore colours = new GameObject( "colours" ).AddComponent<ColourStore>();
            ShapeStore shapes = new GameObject( "shapes" ).AddComponent<ShapeStore>();
            // Both stores sit under the manager, which is expected to load them one after the
            // other.
            colours.transform.parent = manager.transform;
            shapes.transform.parent = manager.transform;
            manager.Go();

            // After three frames only one colour is expected and the shape store is not ready:
            // loading goes at most one object a frame, and the shapes wait for the colours.
            Host.Frame();
            Host.Frame();
            Host.Frame();
            Assert.Single( colours.ObjectList );
            Assert.False( shapes.IsReady() );
            // RunUntil gives true once IsReady holds within a second.
            Assert.True( Host.RunUntil( manager.IsReady, 1f ) );
            Assert.Equal( new[] { "Colours/Colour001", "Colours/Colour002" }, colours.ObjectList.ConvertAll( r => r.name ) );
            Assert.Single( shapes.ObjectList );
        }

        [Fact]
        public void FpsWritesTheAverageFrameRateEvery101Frames()
        {
            Host.Reset();
            FPS fps = Make<FPS>();
            TextMesh text = Make<TextMesh>( "text" );
            Set( fps, "_debugText", text );
            // Each frame lasts 1/32 s. The first 100 frames leave the text empty, and the 101st
            // writes the average, 1 / 0.03125 = 32, as "32FPS".
            for( int i = 0; i < 100; ++i )
                Host.Frame( 0.03125f );
            Assert.True( string.IsNullOrEmpty( text.text ) );
            Host.Frame( 0.03125f );
            Assert.Equal( "32FPS", text.text );
        }

        [Fact]
        public void MoverTravelsToTheChosenTargetOverItsTimeAndSnaps()
        {
            Host.Reset();
            Mover mover = Make<Mover>( "mover" );
            // The mover moves its own transform.
            Set( mover, "_objectToMove", mover.transform );
            Transform a = new GameObject( "a" ).transform, b = new GameObject( "b" ).transform;
            a.position = new Vector3( 6, 0, 0 );
            a.rotation = Quaternion.Euler( 0, 0, 90 );
            b.position = new Vector3( 0, -3, 0 );
            // Target 0 lies 6 units right with a 90-degree roll and takes 2 s to reach; target 1
            // lies 3 units down with no rotation and takes 1 s.
            mover.Target = new[] { a, b };
            mover.TraversalTime = new[] { 2f, 1f };
            bool arrived = false;
            mover.OnArrived += () => arrived = true;
            Host.Frame();
            mover.SetTarget( 0 );
            mover.GoToTarget();
            // Halfway through the 2 s trip, x is expected near 3, half of 6, and OnArrived has not
            // fired yet.
            Host.Run( 1f );
            Assert.InRange( mover.transform.position.x, 2.8f, 3.2f );
            Assert.False( arrived );
            // After 2.2 s in all, past the traversal time, OnArrived must have fired and the mover
            // must sit exactly on the target's position and rotation.
            Host.Run( 1.2f );
            Assert.True( arrived );
            Assert.Equal( 6f, mover.transform.position.x, 3 );
            Assert.Equal( 90f, mover.transform.eulerAngles.z, 1 );

            // SnapToTarget moves at once, with no frame; DeltaAngle compares the angle with 0 so
            // that 360 also counts.
            mover.SnapToTarget( 1 );
            Assert.Equal( -3f, mover.transform.position.y, 3 );
            Assert.Equal( 0f, Mathf.DeltaAngle( mover.transform.eulerAngles.z, 0 ), 1 );
        }

        [Fact]
        public void RotatorSpinsStopsAndResets()
        {
            Host.Reset();
            Rotator rotator = Make<Rotator>();
            // It turns 90 degrees a second around z, with 10 as the starting angle.
            rotator.Speed = new Vector3( 0, 0, 90 );
            rotator.StartRotation = new Vector3( 0, 0, 10 );
            rotator.Go();
            // After the two half-second frames the test expects 45: one half-second step at 90
            // degrees a second, not 10 plus 90. StartRotation only shows once ResetAngle is
            // called.
            Host.Frame( 0.5f );
            Host.Frame( 0.5f );
            Assert.Equal( 45f, rotator.transform.localEulerAngles.z, 1 );
            // Once stopped, the angle must stay at 45 for another second.
            rotator.Stop();
            Host.Frame( 0.5f );
            Host.Frame( 0.5f );
            Assert.Equal( 45f, rotator.transform.localEulerAngles.z, 1 );
            rotator.ResetAngle();
            Host.Frame();
            Assert.Equal( 10f, rotator.transform.localEulerAngles.z, 1 );
        }

        [Fact]
        public void PhaserDrivesItsChannelsAndTransformPhaserAppliesThem()
        {
            Host.Reset();
            GameObject go = new GameObject( "phased" );
            Phaser phaser = go.AddComponent<Phaser>();
            // Channel 0 swings around 1 by ±2, channel 1 swings by ±1 with a 90-degree shift, and
            // channel 2 is a constant 3; both moving channels use frequency π.
            Set( phaser, "_channels", new[]
            {
                new Channel { Amplitude = 2, Offset = 1, Frequency = Mathf.PI },
                new Channel { Amplitude = 1, Frequency = Mathf.PI, Shift = 90 },
                new Channel { Offset = 3 },
            } );
            TransformPhaser mover = go.AddComponent<TransformPhaser>();
            // MODE is a non-public enum nested in TransformPhaser, so value 1 has to be built by
            // reflection.
            Set( mover, "_phaser", phaser, "_mode", System.Enum.ToObject( typeof( TransformPhaser ).GetNestedType( "MODE", BindingFlags.NonPublic ), 1 ) );
            Vector3 last = Vector3.zero;
            mover.OnPhase += p => last = p;
            phaser.Go();
            for( int i = 0; i < 3; ++i )
                Host.Frame( 0.05f );
            // (1, 1, 3) is the phase at angle zero: channel 0 sits at its offset, channel 1 at its
            // full amplitude because of the shift, and channel 2 at 3.
            Assert.Equal( new Vector3( 1, 1, 3 ), go.transform.localPosition );
            for( int i = 0; i < 10; ++i )
                Host.Frame( 0.05f );
            // At angle π/2, channel 0 gives 1 + 2 = 3 and the shifted channel 1 gives 0. AngleX is
            // expected at π × 0.55: the frequency times 0.55 s, which is eleven 0.05 s frames.
            Assert.Equal( 3f, last.x, 3 );
            Assert.Equal( 0f, last.y, 3 );
            Assert.Equal( Mathf.PI * 0.55f, mover.AngleX, 3 );
        }
    }
}
