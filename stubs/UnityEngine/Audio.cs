// Stand-in for the Unity engine's audio: AudioClip, AudioSource and AudioListener (no sound is made).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        int _samples, _frequency;
        public float length { get { return _frequency > 0 ? (float)_samples / _frequency : 0f; } }

        public static AudioClip Create( string name, int lengthSamples, int channels, int frequency, bool stream )
        {
            // Keeps only the name, sample count and frequency; channels and stream are dropped and
            // the clip holds no sample data, unlike Unity's.
            return new AudioClip { name = name, _samples = lengthSamples, _frequency = frequency };
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        [System.NonSerialized] bool _isPlaying;
        [System.NonSerialized] float _elapsed;

        public bool isPlaying { get { return _isPlaying && clip != null && (loop || _elapsed < clip.length); } }

        public void Play()
        {
            if( !isActiveAndEnabled || clip == null )
                return;
            _isPlaying = true;
            _elapsed = 0f;
        }

        public void Stop() { _isPlaying = false; }

        internal static void Advance( float dt )
        {
            foreach( AudioSource s in FindObjectsOfType<AudioSource>() )
                s._elapsed += dt * System.Math.Abs( s.pitch );
        }

        internal override void EnabledChanged() { if( !_enabled ) Stop(); }
        internal override void Deactivate() { Stop(); }
    }
}
