/*
 * Applies SortingLayerName and SortingOrder to this object's MeshRenderer on Awake, and again
 * whenever Set is picked from the component's context menu.
 */
using UnityEngine;

public class SetSortingLayer : MonoBehaviour
{
	public int SortingOrder;
	public string SortingLayerName = "Default";

	private void Awake()
	{
		Set ();
	}

	[ContextMenu("Set")]
	public void Set()
	{
		gameObject.GetComponent<MeshRenderer> ().sortingLayerName = SortingLayerName;
		gameObject.GetComponent<MeshRenderer> ().sortingOrder = SortingOrder;
	}
}
