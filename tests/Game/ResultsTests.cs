/*
 * Drives AccuracyProgressUI from an empty bar up to a target accuracy. It checks the text, the
 * bar's scale, the two flags and the clips the SoundManager plays at, above and below the
 * thresholds. It then checks LevelStats' star thresholds and score sums.
 */
using System.Linq;
using Ixrito.Core;
using SkyWriterHost;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
	public class ResultsTests
	{
		AudioClip[] _clips;
		SoundManager _sounds;
		Animation _flag, _starFlag;

		AccuracyProgressUI Progress(float accuracy)
		{
			// Eleven mono five-second clips at 44100 Hz. The sound manager and the looping
			// progress sound hold these same objects, so Played can match them by reference.
			_clips = Enumerable.Range(0, 11).Select(i => AudioClip.Create("clip" + i, 44100 * 5, 1, 44100, false)).ToArray();
			_sounds = Wiring.Make<SoundManager>("sounds");
			Build.Set(_sounds, "_clips", _clips);
			AccuracyProgressUI ui = Wiring.Make<AccuracyProgressUI>("accuracy");
			_flag = Wiring.Make<Animation>("flag", ui.transform);
			_flag.clip = new AnimationClip { name = "wave", length = 10 };
			_starFlag = Wiring.Make<Animation>("starFlag", ui.transform);
			_starFlag.clip = new AnimationClip { name = "wave", length = 10 };
			AudioSource progressSound = Wiring.Make<AudioSource>("progressSound", ui.transform);
			progressSound.clip = _clips[0];
			progressSound.loop = true;
			Build.Set(ui, "_ui", new GameObject("ui"), "_textBox", Wiring.Make<TextMesh>("text", ui.transform),
				"_textShadow", Wiring.Make<TextMesh>("shadow", ui.transform), "_progressBar", Wiring.Make<Transform>("bar", ui.transform),
				"_accuracyContainer", new GameObject("container"), "_flag", _flag, "_starFlag", _starFlag, "_progressSound", progressSound);
			ui.TargetAccuracy = accuracy;
			// One frame lets the new objects start before Go begins the fill.
			Host.Frame();
			ui.Go();
			return ui;
		}

		int Played(int clip)
		{
			// Counts the AudioSources on the sound manager that hold the given clip, read as the
			// number of times it was played.
			return _sounds.GetComponents<AudioSource>().Count(s => s.clip == _clips[clip]);
		}

		[Fact]
		public void AccuracyProgressFillsToTheAccuracyWithFlagsAndSounds()
		{
			Host.Reset();
			AccuracyProgressUI ui = Progress(0.85f);
			Assert.True(Host.RunUntil(ui.IsDone, 10));
			Assert.Equal("85.00%", ui.transform.Find("text").GetComponent<TextMesh>().text);
			Assert.Equal(0.85f, ui.transform.Find("bar").localScale.x, 4);
			Assert.True(_flag.isPlaying && _starFlag.isPlaying);
			// At 85% both flags wave, clip 6 plays twice and clip 10 once.
			Assert.Equal(2, Played(6));
			Assert.Equal(1, Played(10));
		}

		[Fact]
		public void FlagsAndPassSoundFollowTheThresholds()
		{
			Host.Reset();
			AccuracyProgressUI ui = Progress(0.65f);
			Assert.True(Host.RunUntil(ui.IsDone, 10));
			Assert.True(_flag.isPlaying);
			// At 65% only the first flag waves, and clip 10 still plays once.
			Assert.False(_starFlag.isPlaying);
			Assert.Equal(1, Played(10));

			Host.Reset();
			ui = Progress(0.5f);
			Assert.True(Host.RunUntil(ui.IsDone, 10));
			// At 50% neither flag waves and neither clip 6 nor clip 10 plays.
			Assert.False(_flag.isPlaying || _starFlag.isPlaying);
			Assert.Equal(0, Played(6) + Played(10));

			// Exactly at the star threshold, filled and done while the game is paused.
			Host.Reset();
			ui = Progress(0.8f);
			// With timeScale 0 the fill still completes, and 0.8 itself earns the star flag.
			Time.timeScale = 0;
			Assert.True(Host.RunUntil(ui.IsDone, 10));
			Assert.True(_starFlag.isPlaying);
		}

		[Fact]
		public void StarsAndScoreFollowAccuracyTimeAndBonusItems()
		{
			Host.Reset();
			LevelStats stats = new LevelStats { MaxTime = 300, CompletionTimeStarThreshold = 180, TotalBonusItems = 3, Accuracy = 0.8f, CompletionPercentage = 0.9f, CompletionTime = 150, BonusItemsPickedUp = 3 };
			// All three stars are on: accuracy 0.8, a time of 150 within the 180 threshold, and
			// all 3 bonus items.
			Assert.True(stats.AccuracyStar && stats.CompletionTimeStar && stats.BonusItemsStar);
			Assert.Equal(3, stats.Stars);
			// 0.8 gives 800, completion 0.9 gives 900, (300 − 150) / 300 of 1000 gives 500, and 3
			// bonus items × 100 give 300.
			Assert.Equal(800 + 900 + 500 + 300, stats.Score);

			stats.Accuracy = 0.79f;
			stats.CompletionTime = 181;
			stats.BonusItemsPickedUp = 2;
			// 0.79, 181 s and 2 of 3 items each fall just short.
			Assert.False(stats.AccuracyStar || stats.CompletionTimeStar || stats.BonusItemsStar);
			Assert.Equal(0, stats.Stars);

			// Past MaxTime the time gives no points.
			stats.CompletionTime = 400;
			Assert.Equal(790 + 900 + 200, stats.Score);
		}
	}
}
