using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using GooglePlayGames;
using Ixrito.Persistence;

/// <summary>
/// Reports the score of every played level to its contract leaderboard (LeaderboardIndex 6 is
/// leaderboard_contract_7) and every unlocked achievement not yet reported, then raises OnSynced.
/// An achievement the platform took is marked reported, which makes the save dirty.
/// </summary>
public class GPGScoreReporter : MonoBehaviour
{
	enum STATE
	{
		IDLE,
		REPORTING
	}

	public Action OnSynced;

	STATE _state = STATE.IDLE;
	bool _go;
	int _pending;

	public void Sync()
	{
		_go = true;
	}

	void Update()
	{
		switch (_state)
		{
			case STATE.IDLE:
				if (_go)
				{
					_go = false;
					_pending = 0;
					ReportScores();
					ReportAchievements();
					_state = STATE.REPORTING;
				}
				break;
			case STATE.REPORTING:
				if (_pending == 0)
				{
					_state = STATE.IDLE;
					if (OnSynced != null)
					{
						OnSynced();
					}
				}
				break;
		}
	}

	void ReportScores()
	{
		PersistentItemCollection<LevelSyncData> levels = PersistenceManager<SyncData>.Data.GetLevelStats();
		for (int i = 0; i < levels.TotalItems(); i++)
		{
			LevelSyncData level = levels.GetItem(i);
			// Constants are looked up by name: GooglePlayConst is not in numeric order.
			FieldInfo board = typeof(GooglePlayConst).GetField("leaderboard_contract_" + (level.LeaderboardIndex + 1));
			if (level.Score > 0 && board != null)
			{
				++_pending;
				PlayGamesPlatform.ReportScore(level.Score, (string)board.GetValue(null), ReportDone);
			}
		}
	}

	/// <summary>
	/// ItemBank has no list of its IDs, so they are read back from its saved form (a count, then
	/// ID and locked flag pairs).
	/// </summary>
	void ReportAchievements()
	{
		SyncData data = PersistenceManager<SyncData>.Data;
		MemoryStream stream = new MemoryStream();
		data.UnlockedAchievements.Save(new BinaryWriter(stream));
		stream.Position = 0;
		BinaryReader br = new BinaryReader(stream);
		for (int count = br.ReadInt32(); count > 0; count--)
		{
			string id = br.ReadString();
			if (!br.ReadBoolean() && data.ReportedAchievements.IsItemLocked(id))
			{
				++_pending;
				PlayGamesPlatform.UnlockAchievement(id, success => AchievementReported(id, success));
			}
		}
	}

	void AchievementReported(string id, bool success)
	{
		if (success)
		{
			PersistenceManager<SyncData>.Data.ReportedAchievements.UnLock(id);
			PersistenceManager<SyncData>.SetDirty();
		}
		ReportDone(success);
	}

	void ReportDone(bool success)
	{
		--_pending;
	}
}
