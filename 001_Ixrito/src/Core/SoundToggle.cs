/*
 * Drives an on/off sound button by showing one of two groups of renderers. On its first frame it
 * copies the saved sound state from SoundManager. After that, each Toggle request is applied on
 * the next Update: it swaps the visible group and saves the new setting through
 * SoundManager.SetSound.
 */
using UnityEngine;

namespace Ixrito.Core
{
    public class SoundToggle : MonoBehaviour
    {
        /// <summary>
        /// LIMBO is the default value, so the first Update always syncs the display to the saved
        /// setting.
        /// </summary>
        private enum STATE { LIMBO, ON, OFF };

        [SerializeField]
        private Renderer[] _on;
        [SerializeField]
        private Renderer[] _off;

        private bool _toggle;
        private STATE _state;

        private void Update()
        {
            switch( _state )
            {
            case STATE.LIMBO:
                if( SoundManager.IsSoundOn )
                {
                    ShowRenderers( _on, true );
                    ShowRenderers( _off, false );
                    _state = STATE.ON;
                }
                else
                {
                    ShowRenderers( _on, false );
                    ShowRenderers( _off, true );
                    _state = STATE.OFF;
                }
                break;
            case STATE.ON:
                // A Toggle that arrives during the LIMBO frame is not cleared there. It is applied
                // on the following frame.
                if( _toggle )
                {
                    _toggle = false;
                    ShowRenderers( _on, false );
                    ShowRenderers( _off, true );
                    SoundManager.SetSound( false );
                    _state = STATE.OFF;
                }
                break;
            case STATE.OFF:
                if( _toggle )
                {
                    _toggle = false;
                    ShowRenderers( _on, true );
                    ShowRenderers( _off, false );
                    SoundManager.SetSound( true );
                    _state = STATE.ON;
                }
                break;
            }
        }

        public void Toggle()
        {
            // Several calls within one frame set the same flag and produce only one flip.
            _toggle = true;
        }

        private void ShowRenderers( Renderer[] renderers, bool show )
        {
            for( int i = 0; i < renderers.Length; ++i )
                renderers[i].enabled = show;
        }
    }
}
