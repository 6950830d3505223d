/*
 * Each frame it tilts the head on X from 0 toward -75 degrees and then holds it, while the left
 * shoulder keeps spinning.
 */
using UnityEngine;

public class CharacterAnimator : MonoBehaviour 
{
	float _armSpeed = 20;
	float _headSpeed = 50;
	float _headRotX = 0;

	[SerializeField] Transform _head;
	[SerializeField] Transform _leftShoulder;
	[SerializeField] Transform _rightShoulder;

	Vector3 _headStartRot = new Vector3(0f, -11.6010f, 13.9570f);
	Vector3 _headTargetRot = new Vector3(-75f, -11.6010f, 13.9570f);

	void Update()
	{
		// At 50 degrees per second the tilt takes about 1.5 seconds; the last step may overshoot
		// past -75 for one frame before snapping to the target.
		if ( _headStartRot.x > _headTargetRot.x )
		{
			_headStartRot.x -= Time.deltaTime * _headSpeed;
		}
		else
		{
			_headStartRot = _headTargetRot;
		}
		_head.localRotation = Quaternion.Euler(_headStartRot);

		_leftShoulder.Rotate(-Time.deltaTime * _armSpeed, 0, 0, Space.Self);
	}
}
