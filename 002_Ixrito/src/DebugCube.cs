/*
 * Switches a cube's shared material to black or white for a marked flag, or to a point material.
 */
using UnityEngine;

public class DebugCube : MonoBehaviour 
{
	[SerializeField] Material _black;
	[SerializeField] Material _white;
	[SerializeField] Material _point;

	[SerializeField] MeshRenderer _renderer;

	public void Mark(bool mark)
	{
		if ( mark )
		{
			_renderer.sharedMaterial = _black;
		}
		else
		{
			_renderer.sharedMaterial = _white;
		}
	}

	public void Point()
	{
		_renderer.sharedMaterial = _point;
	}	
}
