using System;
using UnityEngine;
using Ixrito.UI;
using Ixrito.Graphics;
using Ixrito.ResourceManagement;
using Ixrito.Persistence;
using SkyWriter.Controls;

public class Player : MonoBehaviour
{
	#region Variables

	private enum STATE
	{
		LIMBO,
		INITIALIZING,
		IDLE,
		MOVING,
	}

	private const int BALLOON_REWARD = 5;
	public Action<GameObject> OnMarker;

	[SerializeField]
	Camera _teleportCamera;
	[SerializeField]
	PlaneControl _control;
	public int BalloonsPickedUp;
	public float Speed = 1;
	public int SmokeTrail = 0;
	[SerializeField]
	StoreManager _storeManager;
	[SerializeField]
	PaintStore _paintStore;
	[SerializeField]
	CharacterStore _pilotStore;
	[SerializeField]
	OutfitStore _outfitStore;
	[SerializeField]
	GameObject _trailParent;
	[SerializeField]
	MegaTrailRenderer _trailRenderer;
	[SerializeField]
	AudioSource _smokeSound;
	
	private PlaneSettings _settings;
	private GameObject _smoke;
	private Plane _plane;
	private bool _ghostSaving;
	
	private STATE _state;
	private float _leftEdge = -14;
	private float _rightEdge = 14f;
	[SerializeField]
	private float _topEdge = 8.5f;
	[SerializeField]
	private float _bottomEdge = -8.5f;
	private bool _setTeleportEdges;
	private bool _go;
	private Smoke _newSmoke;

	#endregion // Variables
	#region Unity Methods

	public void Go()
	{
		_go = true;
	}

	private void OnDestroy()
	{
		AlignManager.CameraChanged -= ResChanged;
	}
	
	/// <summary>
	/// Called once the store manager is ready
	/// </summary>
	private void Initialize()
	{
		SetTeleportEdges ();
		AlignManager.CameraChanged += ResChanged;
		GameObject go = Instantiate(Resources.Load("Planes/" + PersistentData.PlaneModel), transform.position, Quaternion.identity) as GameObject;
		go.transform.parent = this.transform; 
		_plane = go.GetComponent<Plane>();
		_settings = _plane.GetComponent<PlaneSettings> ();
		Pilot pilot = Instantiate (_pilotStore.GetPilot(PersistentData.SelectedPilot),transform.position,Quaternion.identity);
		pilot.SetOutFit(_outfitStore.GetOutfit(PersistenceManager<SyncData>.Data.GetOutfit(PersistentData.SelectedPilot)).Skin);
		_plane.SetPilot(pilot);
		_plane.SetSkin (_paintStore.GetPaintJob(PersistenceManager<SyncData>.Data.GetSkin(PersistentData.PlaneModel)).Skin);
		_plane.SetSmoke (SmokeTrail);
		_plane.TurnEngineSoundOn(true, false);
		_trailRenderer = _plane.GetComponentInChildren<MegaTrailRenderer> ();
		_settings.Go (false);
		BalloonsPickedUp = 0;
	}

	private void ResChanged()
	{
		_setTeleportEdges = true;
	}

	private void SetTeleportEdges()
	{
		Vector3 max, min;
#if UNITY_2017
		GameObject.FindWithTag ("MainCamera").GetComponent<MainCamera> ().AddColliders ();
		max = _teleportCamera.ViewportToWorldPoint (new Vector3 (1 - 0.01f, 1 - 0.01f, transform.position.z));
		min = _teleportCamera.ViewportToWorldPoint (new Vector3 (0, 0, transform.position.z));
#else
		max = _teleportCamera.ViewportToWorldPoint (new Vector3 (1 - 0.01f, 1 - 0.01f, transform.position.z + 1));
		min = _teleportCamera.ViewportToWorldPoint (new Vector3 (0, 0, transform.position.z + 1));
#endif
		_leftEdge = min.x;
		_rightEdge = max.x;
		_topEdge = max.y;
		_bottomEdge = min.y;
	}
	
	/// <summary>
	/// Update is called once per frame
	/// </summary>
	private void Update()
	{
		switch(_state)
		{
		case STATE.LIMBO:
			if(_storeManager.IsReady())
			{
				Initialize ();
				_state = STATE.INITIALIZING;
			}
			break;
		case STATE.INITIALIZING:
			if(_settings.IsReady())
			{
				Speed = _settings.Speed;
				_control.MaxTurnSpeed = _settings.MaxTurnSpeed;
				_control.AccelerationSpeed = _settings.TurnSpeedAcceleration;
				_control.DecellerationSpeed = _settings.TurnSpeedDeceleration;
				_control.ConstantDrag = _settings.ConstantDrag;
				transform.rotation = Quaternion.Euler(0,0,_control.Angle);
				_state = STATE.IDLE;
			}
			break;
		case STATE.IDLE:
			if(_go && _settings.IsReady())
			{
				_go = false;
				_plane.TurnEngineSoundOn(true, false);
				_state = STATE.MOVING;
			}
			break;
		case STATE.MOVING:
			if(_newSmoke)
			{
				ModifyTrail(_newSmoke);
				_newSmoke = null;
			}
			transform.rotation = Quaternion.Euler(0,0,_control.Angle);
			transform.Translate(Vector3.up * Time.deltaTime * Speed);
			Teleport();
			break;		
		default:
			break;
		}
		if(_setTeleportEdges)
		{
			_setTeleportEdges = false;
			SetTeleportEdges();
		}
	}
	

	
	private void OnCollisionEnter(Collision other)
	{

	}
	
	#endregion // Unity Methods
	#region Public Methods
	
	/// <summary>
	/// Sets the color.
	/// </summary>
	/// <param name="col">Col.</param>
	public void SetColor(Color col)
	{
		_trailRenderer.Col = col;
	}
	
	/// <summary>
	/// Starts the smoke trail.
	/// </summary>
	public void PopSmoke()
	{
		_smokeSound.enabled = true;
		_trailRenderer.Go ();
	}

	public bool SmokeOn()
	{
		return _trailRenderer.IsOn();
	}
	public bool IsReady()
	{
		return _state != STATE.LIMBO && _state != STATE.INITIALIZING;
	}

	public void DiscardSmoke()
	{
		_trailRenderer.Stop ();
		if(_smoke != null)
		{
			_smoke.transform.parent = null;
		}
		_smokeSound.enabled = false;
	}

	private void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.layer == Layers.LEVEL_ITEMS)
		{
			BalloonsPickedUp++;
			PersistenceManager<SyncData>.AddBlocks(BALLOON_REWARD);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if(OnMarker != null)
		{
			OnMarker(other.gameObject);
		}
	}

	public void Stop()
	{
		_plane.TurnEngineSoundOn(false, true);
		_state = STATE.IDLE;
	}

	public void SetTrail(Smoke smoke)
	{
		_newSmoke = smoke;
	}

	private void ModifyTrail(Smoke smoke)
	{
		_trailRenderer.Atlas = smoke.AtlasIndex;
		_trailRenderer.TrailOffTileIndex = smoke.TileOffIndex;
		_trailRenderer.TileIndex = smoke.TileIndex;
		_trailRenderer.AnimationIndex = smoke.AnimationIndex;
		_trailRenderer.TileWidth = smoke.TileWidth;
		_trailRenderer.TrailMode = smoke.Mode;
		_trailRenderer.CurrentWidth = smoke.StartWidth;
		_trailRenderer.StartWidth = smoke.StartWidth;
		_trailRenderer.EndWidth = smoke.EndWidth;
		_trailRenderer.Col = smoke.Col;
		_trailRenderer.MinVertexDistance = smoke.MinVertexDistance;
	}

	public Transform GetTrailAnchor()
	{
		if(_plane != null)
		{
			return _plane.GetTrailAnchor ();
		}
		return null;
	}

	public void SoundOff()
	{
		if(_plane != null)
		{
			_plane.TurnEngineSoundOn(false, false);
		}
	}

	#endregion // Public Methods
	#region Private Methods

	private void Teleport()
	{
		Vector3 p;
		bool smokeWasOn = false;
		
		p = transform.position;
		if(p.x < _leftEdge || p.x > _rightEdge || p.y > _topEdge || p.y < _bottomEdge)
		{
			if(p.x < _leftEdge)
			{
				p.x = _rightEdge - 1;
			}
			else if(p.x > _rightEdge)
			{
				p.x = _leftEdge + 1;
			}
			if(p.y > _topEdge)
			{
				p.y = _bottomEdge + 1;
			}
			else if(p.y < _bottomEdge)
			{
				p.y = _topEdge - 1;
			}
			if(_trailRenderer.IsOn())
			{
				smokeWasOn = true;
				_trailRenderer.Stop ();
			}

			_plane.SuppressWingTrails();
			transform.position = p;
			if(smokeWasOn)
			{
				_trailRenderer.Go();
			}
		}
	}
	#endregion // Private Methods
}
