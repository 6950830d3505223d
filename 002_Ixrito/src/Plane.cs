/*
 * Dresses and drives one plane model: it puts a single material on all listed renderers, spawns a
 * smoke prefab under the trail anchor, parents a pilot to the pilot anchor, and switches the
 * engine AudioSource between slow and normal pitch and volume. SuppressWingTrails hides the wing
 * trail objects and records a deadline, and Update checks that deadline each frame to show them
 * again.
 */
using UnityEngine;
using Ixrito.Persistence;

public class Plane : MonoBehaviour
{
	#region Variables

	[SerializeField]
	GameObject _trailAnchor;
	[SerializeField]
	GameObject _pilotAnchor;
	[SerializeField]
	Renderer[] _renderers;
	[SerializeField]
	GameObject[] _wingTrails;
	[SerializeField]
	AudioSource _engineSound;

	public ItemLock Lock;
	public float SlowPitch = 0.2f;
	public float SlowVolume = 0.5f;
	public float NormalPitch = 1.0f;
	public float NormalVolume = 0.25f;

	/// <summary>
	/// A deadline in Time.timeSinceLevelLoad seconds, checked only while _trailsSuppressed is true.
	/// </summary>
	private float _timeToReEnableTrails;
	private bool _trailsSuppressed;

	#endregion // Variables
	#region Unity Methods

	private void Update()
	{
		if (_trailsSuppressed && Time.timeSinceLevelLoad > _timeToReEnableTrails) 
		{
			ShowWingTrails(true);
			_trailsSuppressed = false;
		}
	}

	#endregion // Unity Methods
	#region Public Methods

	/// <summary>
	/// Applies the given material to each renderer component.
	/// </summary>
	/// <param name="mat">The material.</param>
	public void SetSkin(Material mat)
	{
		int count = _renderers.Length;
		for (int i = 0; i < count; i++) 
		{
			// sharedMaterial assigns the material without creating a per-renderer instance of it.
			_renderers[i].sharedMaterial = mat;
		}
	}

	/// <summary>
	/// Temporarily removes wing trails while "teleporting".
	/// </summary>
	public void SuppressWingTrails()
	{
		if(_wingTrails != null)
		{
			ShowWingTrails(false);
			_trailsSuppressed = true;
			// Trails stay hidden for two seconds, and a second call while they are already hidden
			// pushes the deadline out again.
			_timeToReEnableTrails = Time.timeSinceLevelLoad + 2.0f;
		}
	}

	private void ShowWingTrails(bool show)
	{
		if(_wingTrails != null)
		{
			int count = _wingTrails.Length;
			for (int i = 0; i < count; i++) 
			{
				_wingTrails [i].SetActive (show);
			}
		}
	}

	/// <summary>
	/// Sets the smoke trail.
	/// </summary>
	/// <param name="smokeIndex">Smoke index.</param>
	public void SetSmoke(int smokeIndex)
	{
		if (_trailAnchor == null) 
		{
			// With no anchor set, the smoke is placed at and parented to the plane itself.
			_trailAnchor = gameObject;
		}
		// A smokeIndex of 3 loads "Smokes/Smoke003", because D3 pads the number to three digits.
		GameObject go = Instantiate(Resources.Load("Smokes/Smoke" + smokeIndex.ToString("D3")), _trailAnchor.transform.position, Quaternion.identity) as GameObject;
		go.transform.parent = _trailAnchor.transform;
	}

	public void SetPilot(Pilot pilot)
	{
		pilot.gameObject.transform.position = _pilotAnchor.transform.position;
		pilot.transform.rotation = _pilotAnchor.transform.rotation;
		pilot.transform.parent = _pilotAnchor.transform;
		// Scale is reset after parenting so the pilot takes on the anchor's scale.
		pilot.transform.localScale = Vector3.one;
		pilot.StartAnimation ();
	}

	/// <summary>
	/// Gives a bare transform the same placement, without starting an animation.
	/// </summary>
	public void SetPilot(Transform pilotRoot)
	{
		pilotRoot.position = _pilotAnchor.transform.position;
		pilotRoot.rotation = _pilotAnchor.transform.rotation;
		pilotRoot.parent = _pilotAnchor.transform;
		pilotRoot.localScale = Vector3.one;
	}

	public Transform GetTrailAnchor()
	{
		return _trailAnchor.transform;
	}

	// Sound FX

	public void TurnEngineSoundOn(bool on, bool slow)
	{
		if (on) 
		{
			_engineSound.enabled = true;
			if(slow)
			{
				_engineSound.volume = SlowVolume;
				_engineSound.pitch = SlowPitch;
			}
			else
			{
				_engineSound.volume = NormalVolume;
				_engineSound.pitch = NormalPitch;
			}
		} 
		else 
		{
			// Disabling the AudioSource silences it, and the slow flag has no effect in this case.
			_engineSound.enabled = false;
		}
	}

	#endregion // Public Methods
}
