/*
 * Animates a progress bar and percentage label from zero up to TargetAccuracy once Go is called,
 * then reports done after a short pause. Update runs a state machine. LIMBO passes after one
 * frame. IDLE waits for the Go flag, computes two fill speeds and starts the sound. COUNTING fills
 * fast to 75% of the target and slowly for the rest, starting each flag animation once as its
 * threshold is crossed. DELAYING waits one unscaled second before DONE, which IsDone reports.
 * TargetAccuracy is read when IDLE picks up Go.
 */
using UnityEngine;
using Ixrito.Core;

public class AccuracyProgressUI : MonoBehaviour {
    [SerializeField] GameObject _ui;
    [SerializeField] TextMesh _textBox;
    [SerializeField] TextMesh _textShadow;
    float _accuracy;
    [SerializeField] Transform _progressBar;
    [SerializeField] GameObject _accuracyContainer;
    [SerializeField] Animation _flag;
    [SerializeField] Animation _starFlag;
    float _speedPart2;
    float _speedPart1;
    float _timeToEndDelay;

    public float TargetAccuracy = 1.0f;
    float _speed = 0.5f;
    float _delay = 1.0f;
    float _progressTimePart1 = 1.0f;
    float _progressTimePart2 = 2.0f;

    [SerializeField] AudioSource _progressSound;

    enum STATE { LIMBO, IDLE, COUNTING, DELAYING, DONE };
    STATE _state;
    float _timeForNextStep;
    int _totalSteps;

    bool _go;
    bool _flagWaving;
    bool _starFlagWaving;

    public bool IsDone() {
        return _state == STATE.DONE;
    }

    public void Go() {
        _go = true;
    }

    public void Show(bool show) {
        _ui.SetActive(show);
    }

    public void ShowAccuracy(bool show) {
        _accuracyContainer.SetActive(show);
    }

    private void UpdateSetProgress() {
        _progressBar.localScale = new Vector3(_accuracy, 1.0f, 1.0f);
        // F2 keeps two decimals, so an accuracy of 0.8765 reads "87.65%".
        _textBox.text = string.Empty + (_accuracy * 100.0f).ToString("F2") + "%";
        _textShadow.text = string.Empty + (_accuracy * 100.0f).ToString("F2") + "%";
    }
	
    void Update () {
        switch(_state) {
            case STATE.LIMBO:
                _state = STATE.IDLE;
                break;
            case STATE.IDLE:
                if(_go) {
                    _progressSound.Play();
                    _go = false;
                    _accuracy = 0.0f;
                    Show(true);
                    UpdateSetProgress();
                    _speed = TargetAccuracy / _progressTimePart2;
                    // Example with TargetAccuracy 0.9: part one covers 0.675 in one second
                    // (0.675/s), and part two covers the last 0.225 over two seconds (0.1125/s).
                    // The fill therefore takes about three seconds whatever the target; a target
                    // of 0 gives zero speeds and ends counting on the first frame.
                    _speedPart1 = TargetAccuracy * 0.75f / _progressTimePart1;
                    _speedPart2 = TargetAccuracy * 0.25f / _progressTimePart2;
                    _state = STATE.COUNTING;
                }
                break;
            case STATE.COUNTING:
                // Unscaled time lets the bar fill, and the delay after it end, while the game is
                // paused or slowed.
                if(_accuracy > TargetAccuracy * 0.75f) {
                    _speed = _speedPart2;
                }
                else {
                    _speed = _speedPart1;
                }
                // Min clamps the last frame's overshoot so the bar stops exactly on the target,
                // which the >= check below relies on.
                _accuracy = System.Math.Min(_accuracy + Time.unscaledDeltaTime * _speed, TargetAccuracy);
                //Flag Waving Sound.
                if(_accuracy >= LevelStats.CompletionAccuracyThreshold && !_flagWaving) {
                    _flagWaving = true;
                    SoundManager.PlaySound(6, false);
                    _flag.Play();
                }
                if(_accuracy >= 0.8f && !_starFlagWaving) {
                    _starFlagWaving = true;
                    SoundManager.PlaySound(6, false);
                    _starFlag.Play();
                }
                if(_accuracy >= TargetAccuracy) {
                    _timeToEndDelay = _delay + Time.unscaledTime;
                    // With looping off, the progress sound stops repeating once its current pass
                    // ends.
                    _progressSound.loop = false;
                    // The test is strictly greater, so a target exactly equal to the completion
                    // threshold gets no extra sound.
                    if(TargetAccuracy > LevelStats.CompletionAccuracyThreshold) {
                        SoundManager.PlaySound(10, false);
                    }
                    _state = STATE.DELAYING;
                }
                UpdateSetProgress();
                break;
            case STATE.DELAYING:
                if(Time.unscaledTime >= _timeToEndDelay) {
                    _state = STATE.DONE;
                }
                break;
            case STATE.DONE:
                break;
        }
    }
}
