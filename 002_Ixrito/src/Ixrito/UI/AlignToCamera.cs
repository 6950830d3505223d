using UnityEngine;

namespace Ixrito.UI
{
    /// <summary>
    /// Keeps the object at the viewport point it had when AlignCamera was first seen, so it
    /// follows the camera and the screen's shape.
    /// </summary>
    public class AlignToCamera : MonoBehaviour
    {
        public Camera AlignCamera;

        private Camera _placedFor;
        private Vector3 _viewportPoint;

        private void LateUpdate()
        {
            if (AlignCamera != null)
            {
                if (_placedFor != AlignCamera)
                {
                    _placedFor = AlignCamera;
                    _viewportPoint = AlignCamera.WorldToViewportPoint(transform.position);
                }
                transform.position = AlignCamera.ViewportToWorldPoint(_viewportPoint);
            }
        }
    }
}
