using UnityEngine;

/// <summary>
/// One finished trace run: its stars (accuracy, completion time, all bonus items) and its score.
/// </summary>
public class LevelStats
{
	public const float CompletionAccuracyThreshold = 0.6f;
	private const float ACCURACY_STAR_THRESHOLD = 0.8f;

	public float MaxTime;
	public float CompletionTimeStarThreshold;
	public int TotalBonusItems;
	public float Accuracy;
	public float CompletionPercentage;
	public float CompletionTime;
	public int BonusItemsPickedUp;

	public bool AccuracyStar { get { return Accuracy >= ACCURACY_STAR_THRESHOLD; } }
	public bool CompletionTimeStar { get { return CompletionTime <= CompletionTimeStarThreshold; } }
	public bool BonusItemsStar { get { return BonusItemsPickedUp >= TotalBonusItems; } }

	public int Stars
	{
		get { return (AccuracyStar ? 1 : 0) + (CompletionTimeStar ? 1 : 0) + (BonusItemsStar ? 1 : 0); }
	}

	/// <summary>
	/// Up to 1000 points each for accuracy, completion and time left of MaxTime, 100 a bonus item.
	/// </summary>
	public int Score
	{
		get
		{
			float timeLeft = MaxTime > 0 ? Mathf.Clamp01(1 - CompletionTime / MaxTime) : 0;
			return Mathf.RoundToInt((Accuracy + CompletionPercentage + timeLeft) * 1000) + BonusItemsPickedUp * 100;
		}
	}
}
