/*
 * Scales two bar objects along x so that their lengths show air speed and turn speed against fixed
 * maxima.
 */
using UnityEngine;

public class PlaneSettingsUI : MonoBehaviour 
{
    [SerializeField]
    private GameObject _airSpeedBar = null;

    [SerializeField]
    private GameObject _turnSpeedBar = null;

    private float _maxScale = 0.7f;
    private float _maxAirSpeed = 3.1f;
    private float _maxTurnSpeed = 50f;
    
    public void SetBars(float airSpeed, float turnSpeed)
    {
        Vector3 airScale  = _airSpeedBar.transform.localScale;
        Vector3 turnScale = _turnSpeedBar.transform.localScale;

        // Scale is the value over its max times 0.7; for example, an air speed of 1.55 gives 0.35,
        // and values above the max exceed 0.7 because nothing clamps them.
        airScale.x  = (airSpeed  / _maxAirSpeed)   * _maxScale;
        turnScale.x = (turnSpeed / _maxTurnSpeed) * _maxScale;

        // Vector3 is a struct, so the edited copies must be written back; y and z keep their
        // previous values.
        _airSpeedBar.transform.localScale  = airScale;
        _turnSpeedBar.transform.localScale = turnScale;
    }
}
