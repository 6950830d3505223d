using System;
using UnityEngine;

namespace Ixrito.UI
{
    /// <summary>
    /// A pressable object: a click or tap on its collider arrives as OnMouseDown/OnMouseUp and is
    /// reported with ID.
    /// </summary>
    public class Touch : MonoBehaviour
    {
        public int ID;
        public Action<int> OnUp;
        public Action<int> OnDown;

        private bool _down;

        public bool IsDown()
        {
            return _down;
        }

        private void OnMouseDown()
        {
            _down = true;
            if (OnDown != null)
            {
                OnDown(ID);
            }
        }

        private void OnMouseUp()
        {
            // Only a press that started on this object counts as a release.
            if (_down)
            {
                _down = false;
                if (OnUp != null)
                {
                    OnUp(ID);
                }
            }
        }
    }
}
