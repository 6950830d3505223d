/*
 * Checks that GPGScoreReporter sends level scores and unlocked achievements to the platform
 * through GPGInterface, using the lines Host logs. Play writes a leaderboard index and score into
 * one level's stats. Report runs a new reporter until it raises OnSynced. A score is sent again on
 * every report, while an achievement goes up only once and only when signed in. Saving and
 * reloading confirms that the reported mark is stored.
 */
using System.Collections.Generic;
using Ixrito.GPG;
using Ixrito.Persistence;
using UnityEngine;
using Xunit;

namespace Tests.Services
{
	public class ScoreReporterTests
	{
		List<string> _log = new List<string> ();

		static SyncData Data => PersistenceManager<SyncData>.Data;

		static void Play (string levelID, int leaderboardIndex, int score)
		{
			LevelSyncData level = Data.GetLevelStats (levelID);
			// The log shows index 6 going to the contract_7 leaderboard and index 0 to contract_1.
			level.LeaderboardIndex = leaderboardIndex;
			level.Score = score;
		}

		static void Report ()
		{
			bool synced = false;
			GPGScoreReporter reporter = new GameObject ("Reporter").AddComponent<GPGScoreReporter> ();
			reporter.OnSynced += () => synced = true;
			reporter.Sync ();
			Assert.True (Host.RunUntil (() => synced, 1f));
		}

		[Fact]
		public void ReportsScoresAndNewAchievementsAndReachesThePlatform ()
		{
			Host.Reset ();
			Host.Log = _log.Add;
			PersistenceManager<SyncData>.Load ();
			GPGInterface.Login ();
			Play ("D0_007", 6, 300);
			Data.UnlockedAchievements.UnLock ("ACHIEVEMENT_ID_PLACEHOLDER_3");
			Report ();
			Assert.Contains ("GPG: report score 300 to PLACEHOLDER_ID_leaderboard_contract_7", _log);
			Assert.Contains ("GPG: unlock achievement ACHIEVEMENT_ID_PLACEHOLDER_3", _log);
			// Saving and reloading shows the reported mark reached the stored save, not just the
			// in-memory data.
			PersistenceManager<SyncData>.SaveIfDirty (true);
			PersistenceManager<SyncData>.Load ();
			Assert.False (Data.ReportedAchievements.IsItemLocked ("ACHIEVEMENT_ID_PLACEHOLDER_3"));

			GPGInterface.ReportEvent ("EVENT_ID_PLACEHOLDER_1", 2);
			GPGInterface.ShowAchievements ();
			GPGInterface.ShowLeaderboards ();
			GPGInterface.ShowQuests ();
			// Only the last four lines are compared, because the reporter's lines come earlier in
			// the log.
			Assert.Equal (new[] { "GPG: event EVENT_ID_PLACEHOLDER_1 +2", "GPG: show achievements", "GPG: show leaderboards", "GPG: show quests" }, _log.GetRange (_log.Count - 4, 4));
		}

		[Fact]
		public void ReportedOnlyOnceUnplayedSkippedAndNothingMarkedWhenSignedOut ()
		{
			Host.Reset ();
			Host.Log = _log.Add;
			PersistenceManager<SyncData>.Load ();
			Play ("D0_001", 0, 120);
			// A score of 0 counts as unplayed, so the contract_2 leaderboard is never reported.
			Play ("D0_002", 1, 0);
			Data.UnlockedAchievements.UnLock ("ACHIEVEMENT_ID_PLACEHOLDER_1");
			Report ();
			Assert.Contains ("GPG: unlock achievement ACHIEVEMENT_ID_PLACEHOLDER_1 refused, not signed in", _log);
			// A refused unlock stays unmarked, so the next signed-in report sends it.
			Assert.True (Data.ReportedAchievements.IsItemLocked ("ACHIEVEMENT_ID_PLACEHOLDER_1"));

			GPGInterface.Login ();
			_log.Clear ();
			Report ();
			Report ();
			// Two reports send the score twice but the achievement only once.
			Assert.Equal (2, _log.FindAll (line => line == "GPG: report score 120 to PLACEHOLDER_ID_leaderboard_contract_1").Count);
			Assert.Single (_log, line => line.StartsWith ("GPG: unlock achievement"));
			Assert.DoesNotContain (_log, line => line.Contains ("contract_2"));
		}
	}
}
