/*
 * Shows a numbered marker whose sphere pulses once after Pulse and whose object hides after Die.
 * Both calls only set flags that Update reads: IDLE starts a pulse or, when dying, deactivates the
 * object, and PULSING animates the scale.
 */
using UnityEngine;

public class Marker : MonoBehaviour {
    [SerializeField] TextMesh _text;
    [SerializeField] Transform _sphere;
    float _angle;
    public int Number = -1;
    float _speed = 10.0f;

    public bool _pulse;
    public bool _die;

    enum STATE { IDLE, PULSING };
    STATE _state;

    void Update() {
        switch(_state) {
            case STATE.IDLE:
                // The pulse flag is checked first, so if both are set the pulse starts, is cut at
                // its midpoint by the die check, and the object hides on the next IDLE frame.
                if(_pulse) {
                    _pulse = false;
                    _angle = 0.0f;
                    _state = STATE.PULSING;
                }
                else if(_die) {
                    gameObject.SetActive(false);
                }
                break;
            case STATE.PULSING:
                // Pulse shrinks the sphere from 1.0 to 0.5 in scale and back over half a cycle,
                // running until angle reaches PI; once dying it stops at PI/2, with the sphere at
                // its smallest.
                if(_angle < Mathf.PI && !(_die && _angle > Mathf.PI * 0.5f)) {
                    // At speed 10 the angle reaches PI after about 0.31 seconds, so a full pulse
                    // lasts roughly a third of a second.
                    _angle += Time.deltaTime * _speed;
                    float scaleFactor = 0.5f + Mathf.Abs(0.5f * Mathf.Cos(_angle));
                    _sphere.localScale = Vector3.one * scaleFactor;
                }
                else {
                    // A dying marker keeps its shrunken sphere, since the object is deactivated on
                    // the next IDLE frame anyway.
                    if(!_die) {
                        _sphere.localScale = Vector3.one;
                    }
                    _state = STATE.IDLE;
                }
                break;
        }
    }
    public void SetNumber(int number) {
        Number = number;
        // Zero gives a blank label; any other number, negative included, is printed.
        if(number == 0) {
            _text.text = string.Empty;
        }
        else {
            _text.text = number.ToString();
        }
    }

    [ContextMenu("PULSE")]
    public void Pulse() {
        _pulse = true;
    }

    public void Die() {
        _die = true;
    }

}
