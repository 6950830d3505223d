using System.Linq;
using System.Reflection;
using Ixrito.Core;
using Ixrito.Graphics.SpriteAnimation;
using SkyWriter;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    public class BalloonTests
    {
        static void Set( object target, string field, object value )
        {
            target.GetType().GetField( field, BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( target, value );
        }

        [Fact]
        public void TouchedBalloonPopsWithSoundAndAnimationThenFloatsUpOutOfSight()
        {
            Host.Reset();
            AudioClip[] clips = Enumerable.Range( 0, 5 ).Select( i => AudioClip.Create( "clip" + i, 44100, 1, 44100, false ) ).ToArray();
            SoundManager sounds = new GameObject( "sounds" ).AddComponent<SoundManager>();
            Set( sounds, "_clips", clips );

            Balloon balloon = new GameObject( "balloon" ).AddComponent<Balloon>();
            balloon.gameObject.AddComponent<SphereCollider>().isTrigger = true;
            SimpleAnimation pop = balloon.gameObject.AddComponent<SimpleAnimation>();
            SpriteRenderer sprite = balloon.gameObject.AddComponent<SpriteRenderer>();
            Sprite[] frames = Enumerable.Range( 0, 3 ).Select( i => Sprite.Create( new Texture2D( 2, 2 ), new Rect( 0, 0, 2, 2 ), Vector2.zero ) ).ToArray();
            Set( pop, "_renderer", sprite );
            Set( pop, "_frames", frames );
            Set( balloon, "_animation", pop );
            GameObject plane = new GameObject( "plane" );
            plane.AddComponent<BoxCollider>();
            plane.transform.position = new Vector3( -3, 0, 0 );
            Host.Run( 0.1f );
            Assert.Null( sprite.sprite );

            plane.transform.position = Vector3.zero;
            Host.Frame();
            Host.Frame();
            Assert.Contains( sounds.GetComponents<AudioSource>(), s => s.clip == clips[GameSounds.BalloonPop1] && s.isPlaying );
            Assert.Equal( 0f, balloon.transform.position.y );

            Assert.True( Host.RunUntil( () => balloon.transform.position.y > 0f, 1f ) );
            Assert.Same( frames[2], sprite.sprite );
            Assert.Contains( sounds.GetComponents<AudioSource>(), s => s.clip == clips[GameSounds.BalloonFloat] );

            Assert.True( Host.RunUntil( () => balloon.transform.position.y > 10f, 3f ) );
            float top = balloon.transform.position.y;
            Host.Run( 1f );
            Assert.Equal( top, balloon.transform.position.y );
        }
    }
}
