/*
 * Plays through one balloon pickup. The balloon is a trigger sphere on the level-items layer with
 * a three-frame pop animation, the sound manager has five clips, and the player is built by the
 * PlayerTests helper. The player waits off to the side until ready, then moves onto the balloon.
 * The test then checks the block reward, the pop sound, the pop animation and the float upwards,
 * which must pass y = 10 and then stay still.
 */
using System.Linq;
using Ixrito.Core;
using Ixrito.Graphics.SpriteAnimation;
using Ixrito.Persistence;
using SkyWriter;
using SkyWriterHost;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    public class BalloonTests
    {
        [Fact]
        public void BalloonTouchedByThePlayerGivesBlocksPopsAndFloatsUpOutOfSight()
        {
            Host.Reset();
            AudioClip[] clips = Enumerable.Range( 0, 5 ).Select( i => AudioClip.Create( "clip" + i, 44100, 1, 44100, false ) ).ToArray();
            SoundManager sounds = new GameObject( "sounds" ).AddComponent<SoundManager>();
            Build.Set( sounds, "_clips", clips );

            Balloon balloon = new GameObject( "balloon" ).AddComponent<Balloon>();
            balloon.gameObject.layer = Layers.LEVEL_ITEMS;
            balloon.gameObject.AddComponent<SphereCollider>().isTrigger = true;
            SimpleAnimation pop = balloon.gameObject.AddComponent<SimpleAnimation>();
            SpriteRenderer sprite = balloon.gameObject.AddComponent<SpriteRenderer>();
            Sprite[] frames = Enumerable.Range( 0, 3 ).Select( i => Sprite.Create( new Texture2D( 2, 2 ), new Rect( 0, 0, 2, 2 ), Vector2.zero ) ).ToArray();
            Build.Set( pop, "_renderer", sprite, "_frames", frames );
            Build.Set( balloon, "_animation", pop );
            Player player = new PlayerTests().Player();
            player.gameObject.AddComponent<BoxCollider>();
            // Three units off keeps the player out of the trigger while it gets ready.
            player.transform.position = new Vector3( -3, 0, 0 );
            Assert.True( Host.RunUntil( player.IsReady, 2 ) );
            int blocks = PersistenceManager<SyncData>.Data.Blocks;
            Assert.Null( sprite.sprite );

            // Within one frame the touch must add 5 blocks and count one balloon. The pop sound
            // follows a frame later, with the balloon not yet moving.
            player.transform.position = new Vector3( 0, 0.5f, 0 );
            Host.Frame();
            Assert.Equal( blocks + 5, PersistenceManager<SyncData>.Data.Blocks );
            Assert.Equal( 1, player.BalloonsPickedUp );
            Host.Frame();
            Assert.Contains( sounds.GetComponents<AudioSource>(), s => s.clip == clips[GameSounds.BalloonPop1] && s.isPlaying );
            Assert.Equal( 0f, balloon.transform.position.y );

            Assert.True( Host.RunUntil( () => balloon.transform.position.y > 0f, 1f ) );
            // Once the balloon rises, the pop animation must have reached its last frame and the
            // float sound must have been played.
            Assert.Same( frames[2], sprite.sprite );
            Assert.Contains( sounds.GetComponents<AudioSource>(), s => s.clip == clips[GameSounds.BalloonFloat] );

            Assert.True( Host.RunUntil( () => balloon.transform.position.y > 10f, 3f ) );
            float top = balloon.transform.position.y;
            Host.Run( 1f );
            Assert.Equal( top, balloon.transform.position.y );
        }
    }
}
