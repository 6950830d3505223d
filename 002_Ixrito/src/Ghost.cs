/*
 * Replays a recorded flight path as a ghost plane. On its first Update it spawns a plane model
 * from Resources, skins it and loads points from ghost.bin in the persistent data folder; Save
 * writes that same file. After Go, every half second the ghost snaps to the point it was heading
 * for and aims at the next one. Between snaps it moves and turns at speeds set to arrive in one
 * interval. After the last point it returns to IDLE, and Go must be called again to move.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class Ghost : MonoBehaviour {
    Plane _plane;
    private float _ghostPointInterval = 0.5f;
    public int PlaneModel;
    [SerializeField] Material _material;
    float _timeForNextGhostPoint;
    [SerializeField] GhostPoint[] _points;
    int _currentPoint;
    enum STATE { LIMBO, IDLE, MOVING };
    STATE _state;
    bool _go;
    Vector3 _targetPos;
    Quaternion _targetRotation;
    float _speed;
    [SerializeField] float _rotationSpeed;

    public void Go() {
        _go = true;
    }

    void Initialize() {
        // PlaneModel is padded to three digits, so model 7 loads Planes/Plane007.
        GameObject planeGO = Instantiate(
            Resources.Load("Planes/Plane" + PlaneModel.ToString("D3")), 
            transform.position, 
            Quaternion.identity) as GameObject;
        //Even lighter control stuff, where it will live is unimportant.
        planeGO.transform.parent = transform;
        _plane = planeGO.GetComponent<Plane>();
        _plane.SetSkin(_material);
        Load();
        // The path is set up only when more than two points exist; the first point gives the start
        // pose and the second the first target.
        if(_points != null && _points.Length > 2) {
            transform.position = _points[0].Pos;
            transform.rotation = _points[0].Rotation;
            _currentPoint = 1;
            _targetPos = _points[_currentPoint].Pos;
            _targetRotation = _points[_currentPoint].Rotation;
            // Speed is distance over the interval: a target 2 units away gives 4 units per second,
            // arriving as the next step fires.
            _speed = Vector3.Distance(_targetPos, transform.position) / _ghostPointInterval;
            // DeltaAngle(target, current) is the signed shortest turn back from the target, so
            // negating it gives the turn toward it. Example: from 350 to 10 degrees,
            // DeltaAngle(10, 350) is -20, giving +20 degrees over 0.5 s, or 40 degrees per second.
            _rotationSpeed = -Mathf.DeltaAngle(_targetRotation.eulerAngles.z, transform.eulerAngles.z) 
                / _ghostPointInterval;
        }
    }

    void Update() {
        switch(_state) {
            case STATE.LIMBO:
                Initialize();
                _state = STATE.IDLE;
                break;
            case STATE.IDLE:
                if(_go) {
                    _go = false;
                    // The first segment takes a whole interval from Go, however long it came after
                    // initialization.
                    _timeForNextGhostPoint = Time.timeSinceLevelLoad + _ghostPointInterval;
                    _state = STATE.MOVING;
                }
                break;
            case STATE.MOVING:
                if(Time.timeSinceLevelLoad >= _timeForNextGhostPoint) {
                    _timeForNextGhostPoint = Time.timeSinceLevelLoad + _ghostPointInterval;
                    if(_currentPoint < _points.Length - 1) {
                        // Snapping position to the reached point each step discards drift from
                        // frame-by-frame motion, so errors don't build up along the path; rotation
                        // is not snapped.
                        transform.position = _points[_currentPoint].Pos;
                        _currentPoint++;
                        _targetPos = _points[_currentPoint].Pos;
                        _targetRotation = _points[_currentPoint].Rotation;
                        _rotationSpeed = 
                            -Mathf.DeltaAngle(_targetRotation.eulerAngles.z, transform.eulerAngles.z)
                            / _ghostPointInterval;
                        _speed = Vector3.Distance(_targetPos, transform.position) / _ghostPointInterval;
                    }
                    else {
                        _state = STATE.IDLE;
                    }
                }
                transform.Rotate(0.0f, 0.0f, _rotationSpeed * Time.deltaTime, Space.World);
                // Movement is along the plane's own up axis, so its heading comes from the z
                // rotation applied just before.
                transform.Translate(Vector3.up * _speed * Time.deltaTime, Space.Self);
                break;
        }
    }

    /// <summary>
    /// The file holds an Int32 count followed by that many seven-float GhostPoint records; a count
    /// of zero or less leaves _points as it was.
    /// </summary>
    public void Load() {
        string savePath = Application.persistentDataPath + "/ghost.bin";
        if(File.Exists(savePath)) {
            FileStream file = File.OpenRead(savePath);
            BinaryReader br = new BinaryReader(file);
            int totalPoints = br.ReadInt32();
            if(totalPoints > 0) {
                _points = new GhostPoint[totalPoints];
                for(int i = 0; i < totalPoints; i++) {
                    _points[i] = new GhostPoint();
                    _points[i].Load(br);
                }
            }
            br.Close();
            file.Close();
        }
    }

    /// <summary>
    /// Creates or overwrites ghost.bin with the count and then each point, the layout Load reads
    /// back.
    /// </summary>
    public static void Save(List<GhostPoint> points) {
        string savePath = Application.persistentDataPath + "/ghost.bin";
        FileStream file = File.Open(savePath, FileMode.Create);
        BinaryWriter bw = new BinaryWriter(file);
        int totalPoints = points.Count;
        bw.Write(totalPoints);
        for(int i = 0; i < totalPoints; i++) {
            points[i].Save(bw);
        }
        bw.Close();
        file.Close();
    }
}
