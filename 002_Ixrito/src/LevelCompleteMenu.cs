/*
 * Shows the result of a finished level: time, bonus items, accuracy and score, with star and
 * reward markers revealed by a bar animation. SetScore fills the texts and markers. The showing
 * update then steps a state machine that grows the time bar, the bonus bar and two score bars in
 * turn, revealing each section as the previous bar finishes. The buttons are shown one second
 * after the score bars are full. All timing uses unscaled time, so the animation runs even when
 * the time scale is zero.
 */
using UnityEngine;
using Ixrito.UI;
using Ixrito.UI.Menu;
using Ixrito.Core;
using Touch = Ixrito.UI.Touch;

public class LevelCompleteMenu : MenuBase {
  /// <summary>
  /// NORMAL shows the menu buttons and SHARE hides them.
  /// </summary>
  public enum VIEW {
    NORMAL,
    SHARE,
  }

  /// <summary>
  /// Steps of the reveal animation; the field starts at ANIMATING_TIME, the enum's default first
  /// value.
  /// </summary>
  private enum STATES {
    ANIMATING_TIME,
    ANIMATING_BONUS,
    ANIMATING_SCORE,
    DELAYING,
    DONE,
  }
  
  public System.Action OnShowDrawing;

  [SerializeField]
  Touch _showDrawingButton;

  [SerializeField]
  TextMesh _bonusItems;

  [SerializeField]
  TextMesh _bonusItemsShadow;

  [SerializeField]
  TextMesh _accuracyPercentage;

  [SerializeField]
  TextMesh _accuracyPercentageShadow;

  [SerializeField]
  TextMesh _time;

  [SerializeField]
  TextMesh _timeShadow;

  [SerializeField]
  TextMesh _starTime;

  [SerializeField]
  TextMesh _starTimeShadow;

  [SerializeField]
  Transform _timeLine;

  [SerializeField]
  Transform _bonusLine;

  [SerializeField]
  Transform _scoreLine1;

  [SerializeField]
  Transform _scoreLine2;

  [SerializeField]
  GameObject _bonus;

  [SerializeField]
  GameObject _scoreContainer;

  [SerializeField]
  GameObject _timeStar;

  [SerializeField]
  GameObject _timeNoStar;

  [SerializeField]
  GameObject _bonusItemStar;

  [SerializeField]
  GameObject _bonusItemNoStar;

  [SerializeField]
  GameObject _accuracyStar;

  [SerializeField]
  GameObject _accuracyNoStar;

  [SerializeField]
  GameObject _timeRewardContainer;

  [SerializeField]
  GameObject _timeStarContainer;

  [SerializeField]
  GameObject _timeReward;

  [SerializeField]
  GameObject _bonusRewardContainer;

  [SerializeField]
  GameObject _bonusStarContainer;

  [SerializeField]
  GameObject _bonusItemsReward;

  [SerializeField]
  GameObject _accuracyReward;

  [SerializeField]
  TextMesh _score;

  [SerializeField]
  TextMesh _scoreShadow;
  
  private float _timeToStopDelaying;
  private STATES _currentState;
  /// <summary>
  /// Bars grow by scaling x up from 0 while y and z stay at 0.5 and 1. _lineScale drives whichever
  /// bar is animating, and _lineScale2 drives only the second score bar.
  /// </summary>
  private Vector3 _lineScale = new Vector3(0.0f, 0.5f, 1.0f);
  private Vector3 _lineScale2 = new Vector3(0.0f, 0.5f, 1.0f);
  /// <summary>
  /// Scale units per unscaled second: a bar reaches 0.92 in 0.23 s, about 14 frames at 60 fps.
  /// </summary>
  private float _lineSpeed = 4.0f;

  public void SetView(VIEW view) {
    switch(view) {
      case VIEW.NORMAL:
        ShowButtons(true);
        break;
      case VIEW.SHARE:
        ShowButtons(false);
        break;
    }
  }

  public void SetScore(int bonusItems, int totalBonusItems, float accuracyPercentage, string completionTime, string starTime, bool bonusItemsStar, bool accuracyStar, bool completionTimeStar, bool completionTimeReward, bool bonusItemsReward, bool accuracyReward) {
    // For example, 3 of 5 items shows as 3/5, and each shadow mesh copies its main text.
    _bonusItems.text = bonusItems + "/" + totalBonusItems;
    _bonusItemsShadow.text = _bonusItems.text;

    // accuracyPercentage is a fraction, so 0.8765 becomes 87.65%, written with the current
    // culture's decimal separator.
    _accuracyPercentage.text = (accuracyPercentage * 100.0f).ToString("F2") + "%";
    _accuracyPercentageShadow.text = _accuracyPercentage.text;

    _time.text = completionTime;
    _timeShadow.text = completionTime;

    _starTime.text = starTime;
    _starTimeShadow.text = starTime;

    // Each star and no-star pair is set oppositely, so exactly one of the two shows.
    _timeNoStar.SetActive(!completionTimeStar);
    _timeStar.SetActive(completionTimeStar);

    _bonusItemNoStar.SetActive(!bonusItemsStar);
    _bonusItemStar.SetActive(bonusItemsStar);
    
    _accuracyNoStar.SetActive(!accuracyStar);
    _accuracyStar.SetActive(accuracyStar);
    
    _timeReward.SetActive(completionTimeReward);

    _bonusItemsReward.SetActive(bonusItemsReward);

    _accuracyReward.SetActive(accuracyReward);
  }

  public void SetScore(int score) {
    _score.text = score.ToString();
    _scoreShadow.text = score.ToString();
  }

  /// <summary>
  /// Subscribes on the first initializing update, since this method returns true at once.
  /// </summary>
  protected override bool MenuInitializingUpdate() {
    if (_showDrawingButton != null) {
      _showDrawingButton.OnUp += OnShowFinalDrawing;
    }

    return true;
  }
    
  protected override void MenuShowingUpdate() {
    switch (_currentState) {
      case STATES.ANIMATING_TIME:
        // The bar grows until it passes 0.92 and is then clamped to exactly 0.92. Its star and
        // reward markers appear, and the shared scale resets to 0 for the bonus bar.
        if (_lineScale.x < 0.92f) {
          _lineScale.x += Time.unscaledDeltaTime * _lineSpeed;
          _timeLine.localScale = _lineScale;

          if (_lineScale.x >= 0.92f) {
            _lineScale.x = 0.92f;
            _timeLine.localScale = _lineScale;
            _timeStarContainer.SetActive(true);
            _timeRewardContainer.SetActive(true);

            _lineScale = new Vector3(0.0f, 0.5f, 1.0f);
            _bonusLine.localScale = _lineScale;

            _bonus.SetActive(true);

            SoundManager.PlaySound(7, false);
            _currentState =  STATES.ANIMATING_BONUS;
          }
        }
        break;
      case STATES.ANIMATING_BONUS:
        if (_lineScale.x < 0.92f) {
          _lineScale.x += Time.unscaledDeltaTime * _lineSpeed;
          _bonusLine.localScale = _lineScale;

          if (_lineScale.x >= 0.92f) {
            _lineScale.x = 0.92f;
            _bonusLine.localScale = _lineScale;
            _bonusStarContainer.SetActive(true);
            _bonusRewardContainer.SetActive(true);

            _lineScale = new Vector3(0.0f, 0.5f, 1.0f);
            _lineScale2 = new Vector3(0.0f, 0.5f, 1.0f);
            _scoreLine1.localScale = _lineScale;
            _scoreLine2.localScale = _lineScale2;
            _scoreContainer.SetActive(true);
            
            SoundManager.PlaySound(7, false);
            _currentState =  STATES.ANIMATING_SCORE;
          }
        }
        break;
      case STATES.ANIMATING_SCORE:
        // Both score bars grow in the same frames toward different lengths, so the 0.38 bar
        // finishes before the 0.66 one; each is clamped to its exact limit.
        if (_lineScale.x < 0.66f) {
          _lineScale.x += Time.unscaledDeltaTime * _lineSpeed;

          if (_lineScale.x >= 0.66f) {
            _lineScale.x = 0.66f;
          }
        }

        if (_lineScale2.x < 0.38f) {
          _lineScale2.x += Time.unscaledDeltaTime * _lineSpeed;

          if (_lineScale2.x >= 0.38f) {
            _lineScale2.x = 0.38f;
          }
        }

        _scoreLine1.localScale = _lineScale;
        _scoreLine2.localScale = _lineScale2;

        // The exact comparison with 0.66 holds because the value was clamped to that same literal.
        if (_lineScale.x == 0.66f && _lineScale2.x >= 0.38f) {
          // The deadline is one unscaled second ahead, measured in time rather than frames.
          _timeToStopDelaying = Time.unscaledTime + 1.0f;
          _currentState = STATES.DELAYING;
        }
        break;
      case STATES.DELAYING:
        // After the delay the buttons reappear, and DONE has no further work.
        if (Time.unscaledTime >= _timeToStopDelaying) {
          ShowButtons(true);
          _currentState = STATES.DONE;
        }
        break;
    }
  }

  void OnShowFinalDrawing(int buttonID) {
    if (OnShowDrawing != null) {
      OnShowDrawing();
    }
  }
}
