/*
 * Hides the sprite and switches on the particle object, skipping either reference left unassigned.
 */
using UnityEngine;

public class FinishMarker : MonoBehaviour
{
	[SerializeField]
	private ParticleSystem _particles;
	[SerializeField]
	private SpriteRenderer _sprite;

	public void Animate()
	{
		if(_sprite != null)
		{
			_sprite.enabled = false;
		}
		if(_particles != null)
		{
			_particles.gameObject.SetActive(true);
		}
	}
}
