using System;
using UnityEngine;

namespace Ixrito.UI
{
    /// <summary>
    /// Raises CameraChanged whenever the screen size changes, so screen-edge users can re-read it.
    /// </summary>
    public class AlignManager : MonoBehaviour
    {
        public static Action CameraChanged;

        private int _width;
        private int _height;

        private void Update()
        {
            if (Screen.width != _width || Screen.height != _height)
            {
                _width = Screen.width;
                _height = Screen.height;
                if (CameraChanged != null)
                {
                    CameraChanged();
                }
            }
        }
    }
}
