/*
 * Holds per-level data: a hard flag, star time threshold, time limit, background, bitmap resource
 * name and integer A/B pairs for line parts.
 */
using UnityEngine;

public class LevelSettings : MonoBehaviour {
    public bool Hard;
    public float CompletionTimeStarThreshold = 180.0f;
    public float MaxTime = 300.0f;
    public BackgroundSelector.BACKGROUND Background;
    public string BitmapName = "D0_001";
    [System.Serializable]
    public class MarkerPair {
        public int A;
        public int B;
    }
    public MarkerPair[] LineParts;
}
