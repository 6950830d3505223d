/*
 * Plays clips from a single scene instance through static calls and keeps the sound and music
 * switches in PlayerPrefs. Start registers the instance, applies the saved sound state to
 * AudioListener.volume and creates one AudioSource per clip. Play hands those sources out in a
 * ring. Static calls made before Start runs or after the object is destroyed do nothing.
 */
using UnityEngine;

namespace Ixrito.Core
{
    public class SoundManager : MonoBehaviour
    {
        private static SoundManager _instance;
        private static string SOUND_STATUS = "IXRITO_SOUND";
        private static string MUSIC_STATUS = "IXRITO_MUSIC";
        [SerializeField]
        private AudioClip[] _clips;
        private AudioSource[] _source;
        private int _currentSource;

        /// <summary>
        /// A key that has never been saved defaults to 1, so sound and music start out on.
        /// </summary>
        public static bool IsSoundOn { get { return (PlayerPrefs.GetInt(SOUND_STATUS, 1) == 1); } }
        public static bool IsMusicOn { get { return (PlayerPrefs.GetInt(MUSIC_STATUS, 1) == 1); } }

        public static void SetSound(bool on)
        {
            // Sound is muted for the whole app through the listener volume. SetMusic below only
            // stores its flag and does not change any audio.
            AudioListener.volume = (on ? 1.0f : 0.0f);
            PlayerPrefs.SetInt(SOUND_STATUS, (on ? 1 : 0));
            PlayerPrefs.Save();
        }

        public static void SetMusic(bool on)
        {
            PlayerPrefs.SetInt(MUSIC_STATUS, (on ? 1 : 0));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Returns the new state, which is the opposite of the one read before the flip.
        /// </summary>
        public static bool ToggleSound()
        {
            bool r = IsSoundOn;
            SetSound(!r);

            return !r;
        }

        private void Start()
        {
            _instance = this;

            SetSound(IsSoundOn);

            // There is one source per clip, so at most that many sounds can overlap. Each source
            // is reused in turn.
            _source = new AudioSource[_clips.Length];
            for( int i = 0; i < _clips.Length; ++i )
                _source[i] = gameObject.AddComponent<AudioSource>();
            _currentSource = 0;
        }

        private void OnDestroy()
        {
            _instance = null;
        }

        private void Play( int clip, bool skipIfStillPlaying )
        {
            AudioClip ac;
            AudioSource prev = null;

            if( (_clips != null) && (clip >= 0) && (clip < _clips.Length) )
            {
                ac = _clips[clip];

                if( (_source != null) && (clip < _source.Length) )
                {
                    // prev is the source started most recently. Right after the ring wraps to slot
                    // 0 no previous source is looked up, so that check does not happen.
                    if( skipIfStillPlaying && (_currentSource > 0) )
                        prev = _source[_currentSource-1];

                    // Unity's bool conversion makes prev false when it is null. A repeat request
                    // is dropped only while that same clip is still audible on it.
                    if( !(prev && (prev.clip == ac) && (prev.isPlaying)) )
                    {
                        _source[_currentSource].clip = ac;
                        _source[_currentSource].Play();
                        // With three sources the slots go 0, 1, 2, 0. The oldest source is then
                        // restarted with the new clip, which cuts off whatever it was playing.
                        _currentSource++;
                        if( _currentSource >= _source.Length )
                            _currentSource = 0;
                    }
                }
            }
        }

        static public void PlaySound( int clip, bool skipIfStillPlaying = false )
        {
            if( _instance != null )
                _instance.Play( clip, skipIfStillPlaying );
        }

        /// <summary>
        /// Stops every source that plays the clip, whichever ring slot it is in.
        /// </summary>
        static public void StopSound( int clip )
        {
            if( _instance != null )
            {
                foreach( AudioSource source in _instance._source )
                {
                    if( source.clip == _instance._clips[clip] )
                        source.Stop();
                }
            }
        }
    }
}
