/*
 * Caps the fullscreen resolution once at start, keeping the display's aspect ratio. The long side
 * is limited to MaxWidth in landscape or to MaxHeight in portrait. Smaller screens are left
 * unchanged.
 */
using UnityEngine;

namespace Ixrito.Core.Display
{
    public class ResolutionSetter : MonoBehaviour
    {
        public int MaxWidth = 960;
        public int MaxHeight = 540;

        void Start()
        {
            int width, height;
            bool landscape;
            width = Screen.currentResolution.width;
            height = Screen.currentResolution.height;

            // A square screen counts as landscape, so MaxWidth limits it.
            landscape = width >= height;

            if( landscape )
            {
                if( width > MaxWidth )
                {
                    // Integer division truncates the short side. For example, 1920x1080 gives w =
                    // 960 and h = 960*1080/1920 = 540.
                    int w = MaxWidth; int h = (MaxWidth * height)/width;
                    Screen.SetResolution( w, h, true );
                }
            }
            else
            {
                if( height > MaxHeight )
                {
                    int h = MaxHeight; int w = (MaxHeight * width)/height;
                    Screen.SetResolution( w, h, true );
                }
            }
        }
    }
}
