/*
 * Plays a camera move with the player model after Go. The plane camera starts at a fixed offset
 * from the player and glides 8 units up in y while the model pitches toward 10 degrees. It holds
 * for one second, then pulls back to the start while the model pitches down. Finally it moves to y
 * 0 and disables itself. Each Translate covers twice the remaining gap per second, an ease that
 * only approaches its goal, so every phase ends on a distance threshold.
 */
using UnityEngine;
using Ixrito.Persistence;
using Ixrito.Core;

public class LoadingGameCamera : MonoBehaviour {
    [SerializeField] Transform _playerPos;
    [SerializeField] Camera _planeCamera;
    [SerializeField] ParticleSystem _clouds;
    [SerializeField] Player _player;
    Vector3 _initialDisplacement = new Vector3(0.0f, -10.0f, -0.4f);
    Vector3 _trackingTargetDisplacement = new Vector3(0.0f, 8.0f, 0.0f);
    Vector3 _initialRotationDiff = new Vector3(270.0f, 0.0f, -270.0f);
    Vector3 _cameraStartPos;
    Vector3 _cameraTargetPos;
    Vector3 _cameraFinalPos;
    Vector3 _playerRotation;
    float _rotationSpeed = 50.0f;
    float _timeToContinue;

    enum STATE { LIMBO, TRACKING_PLANE, HOLDING, ZOOMING_OUT, ZOOMING_IN, DONE };
    [SerializeField] STATE _state;
    bool _go;

    public void Go() {
        _go = true;
    }

    public bool IsDone() {
        return _state == STATE.DONE;
    }

    void Update() {
        switch(_state) {
            case STATE.LIMBO:
                if(_go) {
                    _go = false;
                    //Tracked initializations.
                    _cameraStartPos = _playerPos.position + _initialDisplacement;
                    // The final position keeps the start x and z but sits at height zero.
                    _cameraFinalPos = _cameraStartPos;
                    _cameraFinalPos.y = 0.0f;
                    _planeCamera.transform.position = _cameraStartPos;
                    _planeCamera.transform.rotation = 
                        Quaternion.Euler(_playerPos.rotation.eulerAngles + _initialRotationDiff);
                    _clouds.gameObject.SetActive(true);

                    //Calculations
                    _cameraTargetPos = _cameraStartPos + _trackingTargetDisplacement;
                    _playerRotation = new Vector3(-90.0f, 0.0f, -90.0f);
                    _player.transform.rotation = Quaternion.Euler(_playerRotation);
                    _state = STATE.TRACKING_PLANE;
                }
                break;
            case STATE.TRACKING_PLANE:
                // At 60 fps this moves about 3.3% of the gap per frame, so the 8-unit gap falls
                // below 0.1 after roughly two seconds.
                _planeCamera.transform.Translate((_cameraTargetPos - _planeCamera.transform.position)
                    * Time.deltaTime * 2.0f, Space.World);
                if(Vector3.Distance(_planeCamera.transform.position, _cameraTargetPos) < 0.1f) {
                    _timeToContinue = Time.timeSinceLevelLoad + 1.0f;
                    _state = STATE.HOLDING;
                }
                // Lerp by deltaTime eases the pitch from -90 toward 10, and HOLDING keeps it going
                // so the turn continues without a jump.
                _playerRotation.x = Mathf.Lerp(_playerRotation.x, 10.0f, Time.deltaTime);
                _player.transform.rotation = Quaternion.Euler(_playerRotation);
                break;
            case STATE.HOLDING:
                _playerRotation.x = Mathf.Lerp(_playerRotation.x, 10.0f, Time.deltaTime);
                _player.transform.rotation = Quaternion.Euler(_playerRotation);
                _planeCamera.transform.Translate((_cameraTargetPos - _planeCamera.transform.position)
                    * Time.deltaTime * 2.0f, Space.World);
                if(Time.timeSinceLevelLoad >= _timeToContinue) {
                    _state = STATE.ZOOMING_OUT;
                }
                break;
            case STATE.ZOOMING_OUT:
                // Pitch falls at 100 degrees per second (rotation speed 50, doubled) until the
                // camera is within one unit of the start, where the rotation is reset.
                _playerRotation.x -= Time.deltaTime * _rotationSpeed * 2.0f;
                _player.transform.rotation = Quaternion.Euler(_playerRotation);
                _planeCamera.transform.Translate((_cameraStartPos - _planeCamera.transform.position)
                    * Time.deltaTime * 2.0f, Space.World);
                if(Vector3.Distance(_planeCamera.transform.position, _cameraStartPos) < 1.0f) {
                    // ANDing with this object's layer bit leaves at most that one layer, so the
                    // camera then draws only it. Clearing depth only keeps what cameras drawn
                    // earlier produced.
                    _planeCamera.cullingMask &= (1 << gameObject.layer);
                    _planeCamera.clearFlags = CameraClearFlags.Depth;
                    // Sets the player's fixed orientation for the rest of the sequence.
                    _player.transform.rotation = Quaternion.Euler(0.0f, 0.0f, -90.0f);
                    _state = STATE.ZOOMING_IN;
                }
                break;
            case STATE.ZOOMING_IN:
                _planeCamera.transform.Translate((_cameraFinalPos - _planeCamera.transform.position)
                    * Time.deltaTime * 2.0f, Space.World);
                if(Vector3.Distance(_planeCamera.transform.position, _cameraFinalPos) < 0.1f) {
                    // Disabling the camera stops its rendering for good; nothing in this class
                    // turns it back on.
                    _planeCamera.enabled = false;
                    _clouds.gameObject.SetActive(false);
                    _state = STATE.DONE;
                }
                break;
            case STATE.DONE:
                break;
        }
    }
}
