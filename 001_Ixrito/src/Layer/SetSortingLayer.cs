/*
 * Applies the configured sorting layer name and order to the MeshRenderer on this GameObject in
 * Awake. The context menu entry lets the same settings be applied again from the inspector. A
 * MeshRenderer must be present on the object.
 */
using UnityEngine;

namespace Ixrito.Layer
{
    public class SetSortingLayer : MonoBehaviour
    {
        public string SortingLayerName = "Default";

        public int SortingOrder;

        void Awake()
        {
            Set();
        }

        [ContextMenu("Set")]
        public void Set()
        {
            gameObject.GetComponent<MeshRenderer>().sortingLayerName = SortingLayerName;
            gameObject.GetComponent<MeshRenderer>().sortingOrder = SortingOrder;
        }
    }
}
