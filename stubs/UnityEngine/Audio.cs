// Stand-in for the Unity engine's audio: AudioClip, AudioSource and AudioListener (no sound is made).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create( string name, int lengthSamples, int channels, int frequency, bool stream )
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        static readonly List<AudioSource> _playing = new List<AudioSource>();
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        bool _isPlaying;
        float _elapsed;
        readonly List<float> _oneShots = new List<float>();

        public bool isPlaying { get { return (_isPlaying && clip != null && (loop || _elapsed < clip.length)) || _oneShots.Count > 0; } }

        public void Play()
        {
            if( !isActiveAndEnabled || clip == null )
                return;
            _isPlaying = true;
            _elapsed = 0f;
            if( !_playing.Contains( this ) )
                _playing.Add( this );
        }

        public void Stop()
        {
            _isPlaying = false;
            _oneShots.Clear();
        }

        public void PlayOneShot( AudioClip c ) { PlayOneShot( c, 1f ); }

        public void PlayOneShot( AudioClip c, float volumeScale )
        {
            if( !isActiveAndEnabled || c == null )
                return;
            _oneShots.Add( c.length );
            if( !_playing.Contains( this ) )
                _playing.Add( this );
        }

        internal static void Clear() { _playing.Clear(); }

        internal static void Advance( float dt )
        {
            if( AudioListener.pause )
                return;
            foreach( AudioSource s in _playing.ToArray() )
            {
                float step = dt * System.Math.Abs( s.pitch );
                s._elapsed += step;
                for( int i = 0; i < s._oneShots.Count; ++i )
                    s._oneShots[i] -= step;
                s._oneShots.RemoveAll( t => t <= 0f );
                if( !s || !s.isPlaying )
                {
                    s._isPlaying = false;
                    _playing.Remove( s );
                }
            }
        }

        internal override void EnabledChanged() { if( !_enabled ) Stop(); }
        internal override void Deactivate() { Stop(); }
    }
}
