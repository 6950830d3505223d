/*
 * Shows an off-screen marker for the player. Each frame the player's position is clamped into the
 * camera's world-space view rectangle. When the clamped point lies farther than _maxDistance from
 * the player, the plane icon, arrow and distance text are shown at that point, and they are hidden
 * once it comes back within range. The corners are recomputed on the first frame and at each
 * switch, not every frame.
 */
using UnityEngine;

public class PlaneTracker : MonoBehaviour
{
	#region Variables
	[SerializeField]
	Camera _camera;
	[SerializeField]
	float _xMargin = 0.5f;
	[SerializeField]
	float _MarginBottomY = 0.9f;
	[SerializeField]
	float _MarginTopY = 0.5f;
	[SerializeField]
	GameObject _arrow;
	[SerializeField]
	GameObject _plane;
	[SerializeField]
	GameObject _player;
	[SerializeField]
	float _maxDistance;
	[SerializeField]
	TextMesh _distance;

	private enum STATE
	{
		LIMBO,
		VISIBLE,
		INIVISIBLE,
	}

	private STATE _state;

	private Vector3 _pos;
	/// <summary>
	/// These are the world points for viewport (0, 1) and (1, 0), with the player's z as depth, so
	/// _leftTop.y is the top edge and _rightBottom.y is the bottom edge.
	/// </summary>
	private Vector3 _leftTop;
	private Vector3 _rightBottom;

	#endregion // Variables
	#region Unity Methods

	private void Update()
	{	
		_pos = _player.transform.position;
		switch(_state)
		{
		case STATE.LIMBO:
			GetScreenBounds();
			_state = STATE.INIVISIBLE;
			break;
		case STATE.INIVISIBLE:

			// Inside the screen nothing is clamped, so d is 0. For example, a top edge at y 5, a
			// top margin of 0.5 and a player at y 6 with x on screen give _pos.y 4.5 and d 1.5.
			if(_pos.y > _leftTop.y)
			{
				_pos.y = _leftTop.y - _MarginTopY;
			}
			else if(_pos.y < _rightBottom.y)
			{
				_pos.y = _rightBottom.y + _MarginBottomY;
			}
			if(_pos.x > _rightBottom.x)
			{
				_pos.x = _rightBottom.x - _xMargin;
			}
			else if(_pos.x < _leftTop.x)
			{
				_pos.x = _leftTop.x + _xMargin;
			}
			float d = Vector3.Distance(_player.transform.position, _pos);
			if(d > _maxDistance)
			{
				_plane.SetActive(true);
				_arrow.SetActive(true);
				_distance.gameObject.SetActive(true);
				SetPos(d);
				GetScreenBounds();
				_state = STATE.VISIBLE;
			}
			break;
		case STATE.VISIBLE:
			// While shown, the clamp uses the box inset by the margins, so the marker stays inside
			// them even when the player is only just past them.
			if(_pos.y > _leftTop.y - _MarginTopY)
			{
				_pos.y = _leftTop.y - _MarginTopY;
			}
			else if(_pos.y < _rightBottom.y + _MarginBottomY)
			{
				_pos.y = _rightBottom.y + _MarginBottomY;
			}
			if(_pos.x > _rightBottom.x - _xMargin)
			{
				_pos.x = _rightBottom.x - _xMargin;
			}
			else if(_pos.x < _leftTop.x + _xMargin)
			{
				_pos.x = _leftTop.x + _xMargin;
			}
			d = Vector3.Distance(_player.transform.position, _pos);
			if(d < _maxDistance)
			{
				_plane.SetActive(false);
				_arrow.SetActive(false);
				_distance.gameObject.SetActive(false);
				GetScreenBounds();
				_state = STATE.INIVISIBLE;
			}
			else
			{
				SetPos(d);
			}
			break;
		}
	}

	#endregion // Unity Methods
	#region Private Methods
	
	private void SetPos(float distance)
	{
		_distance.text = distance.ToString ("F2");
		transform.position = _pos;
		_plane.transform.rotation = _player.transform.rotation;
		Vector3 dir = _arrow.transform.position - _player.transform.position;
		float angle = Mathf.Atan2 (dir.y, dir.x) * Mathf.Rad2Deg;
		// For example, an arrow straight above the player gives dir (0, 1) and angle 90, so the z
		// rotation is 180 degrees.
		_arrow.transform.rotation = Quaternion.AngleAxis (angle + 90, Vector3.forward);
	}

	private void GetScreenBounds()
	{
		_leftTop = _camera.ViewportToWorldPoint(new Vector3(0,1,_player.transform.position.z));
		_rightBottom = _camera.ViewportToWorldPoint(new Vector3(1,0,_player.transform.position.z));
	}

	#endregion // Private Methods
}
