/*
 * Displays one plane on a rotating pedestal. SetPlane clones a plane prefab, parents it under the
 * rotator, poses it from its PlaneSettings and applies the current skin. The other members read
 * speed, price and lock state from that clone or drive the rotator. Every plane-dependent member
 * needs SetPlane to have run first, since _plane and _settings stay null until then.
 */
using UnityEngine;
using Ixrito.Persistence;
using Ixrito.Tools.Motion;

public class Pedestal : MonoBehaviour 
{
    private Plane _plane = null;

    private PlaneSettings _settings = null;
    
    [SerializeField]
    private Rotator _rotator = null;

    /// <summary>
    /// World pose used only at spawn; right after reparenting, the local pose from PlaneSettings
    /// replaces it.
    /// </summary>
    private Vector3 _planePos = new Vector3(0f, -0.721f, -1.705f);
    private Vector3 _planeRot = new Vector3(103.3f, 0f, 180f);

    private Material _skin = null;
    
    public Material Skin
    {
        get
        {
            return _skin;
        }

        set
        {
            _skin = value;
            
            // A skin set before SetPlane is only stored, and SetPlane applies it. After that, a
            // new skin reaches the plane only while the plane's lock is open.
            if (_plane != null)
            {
                if (!PersistenceManager<SyncData>.ItemIsLocked(_plane.Lock))
                {
                    _plane.SetSkin(value);
                }
            }
            
        }
    }

    public string DefaultPaintJob()
    {
        return _settings.DefaultPaintJob;
    }

    public bool SpecsReady()
    {
        return _settings != null && _settings.IsReady();
    }

    public void SetPlane(Plane plane)
    {
        Plane instance = Instantiate(plane, _planePos, Quaternion.Euler(_planeRot));

        _settings = instance.GetComponent<PlaneSettings>();
        instance.transform.parent = _rotator.gameObject.transform;
        instance.transform.localPosition = _settings.PedestalPosition;
        instance.transform.localEulerAngles = _settings.PedestalRotation;        
        instance.transform.localScale = _settings.PedestalScale;

        Transform[] transforms = instance.GetComponentsInChildren<Transform>();

        // Moves every child, including the root, onto the pedestal's layer, so layer-filtered
        // cameras and culling treat the whole model like the pedestal.
        foreach (Transform t in transforms)
        {
            t.gameObject.layer = gameObject.layer;
        }

        _plane = instance;
        _plane.SetSkin(_skin);
        _settings.Go(false);
    }

    public string GetPlaneSpecs()
    {
        if (_settings == null)
        {
            return string.Empty;
        }
    
        return "SPEED: " + _settings.Speed + "\nTURN SPEED:" + _settings.MaxTurnSpeed;
    }

    public float AirSpeed
    {
        get
        {
            return _settings.Speed;
        }
    }

    public float TurnSpeed
    {
        get
        {
            // Turn speed per unit of air speed; for example, MaxTurnSpeed 60 and Speed 2 give 30.
            return _settings.MaxTurnSpeed / _settings.Speed;
        }
    }

    public string GetID()
    {
        return _plane.Lock.ID;
    }

    public bool IsLocked()
    {
        return PersistenceManager<SyncData>.ItemIsLocked(_plane.Lock);
    }

    public void StartRotating()
    {
        _rotator.Go();
    }

    public void StopRotating()
    {
        _rotator.Stop();
    }

    public void ResetRotation()
    {
        _rotator.ResetAngle();
    }

    public void SetPilot(Transform pilotTransform)
    {
        _plane.SetPilot(pilotTransform);
    }

    public bool BuyPlane()
    {
        return PersistenceManager<SyncData>.UnlockItemWithBlocks(_plane.Lock);
    }

    public Ixrito.Persistence.ItemLock GetLock()
    {
        return _plane.Lock;
    }

    public int GetPrice()
    {
        return _plane.Lock.BlockPrice;
    }

    public void PlayEngineSound(bool start)
    {
        _plane.TurnEngineSoundOn(start, true);
    }
}
