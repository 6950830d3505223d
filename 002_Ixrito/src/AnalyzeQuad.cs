/*
 * Moves a marker quad to a given position and colours it with one of three shared materials chosen
 * by mode; AnalyzeAccuracy creates one per scanned cell.
 */
using UnityEngine;

public class AnalyzeQuad : MonoBehaviour
{
	public enum MODE
	{
		NEUTRAL, // = 0
		WRONG, // = 1
		RIGHT, // = 2
	}
	
	// exposed
	[SerializeField] Material _neutral;
	[SerializeField] Material _wrong;
	[SerializeField] Material _right;
	[SerializeField] Renderer _renderer;
	
	public void SetPos(Vector3 pos, MODE mode)
	{
		transform.position = pos;
		// A mode outside the three cases leaves the current material in place.
		switch( mode )
		{
			case MODE.NEUTRAL:
				_renderer.sharedMaterial = _neutral;
				break;
			case MODE.WRONG:
				_renderer.sharedMaterial = _wrong;
				break;
			case MODE.RIGHT:
				_renderer.sharedMaterial = _right;
				break;
		}
	}
}
