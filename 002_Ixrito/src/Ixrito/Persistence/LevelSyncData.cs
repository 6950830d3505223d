/*
 * Holds one level's record, found by its level ID in a PersistentItemCollection. Load and Save use
 * one fixed order: the ID string, the three award flags, then leaderboard index, stars and score
 * as 32-bit ints, so the two must change together or saves read wrong. IsEqual and Replace cover
 * all seven fields, so a new field belongs in all four methods.
 */
using System.IO;

namespace Ixrito.Persistence
{
	/// <summary>
	/// Saved results of one level: the star rewards already paid and the last stars and score.
	/// </summary>
	public class LevelSyncData : IPersistentItem<LevelSyncData>
	{
		private string _levelID = string.Empty;
		public bool AccuracyAwardGiven;
		public bool CompletionTimeAwardGiven;
		public bool BonusItemsAwardGiven;
		/// <summary>
		/// Zero-based; the score reporter adds one to name the contract leaderboard.
		/// </summary>
		public int LeaderboardIndex;
		public int Stars;
		public int Score;

		/// <summary>
		/// PersistentItemCollection.Load builds each item with this and then fills it from the
		/// stream, ID included.
		/// </summary>
		public LevelSyncData ()
		{
		}

		public LevelSyncData (string levelID)
		{
			_levelID = levelID;
		}

		public string GetID ()
		{
			return _levelID;
		}

		public void Load (BinaryReader br)
		{
			_levelID = br.ReadString ();
			AccuracyAwardGiven = br.ReadBoolean ();
			CompletionTimeAwardGiven = br.ReadBoolean ();
			BonusItemsAwardGiven = br.ReadBoolean ();
			LeaderboardIndex = br.ReadInt32 ();
			Stars = br.ReadInt32 ();
			Score = br.ReadInt32 ();
		}

		public void Save (BinaryWriter bw)
		{
			bw.Write (_levelID);
			bw.Write (AccuracyAwardGiven);
			bw.Write (CompletionTimeAwardGiven);
			bw.Write (BonusItemsAwardGiven);
			bw.Write (LeaderboardIndex);
			bw.Write (Stars);
			bw.Write (Score);
		}

		public bool IsEqual (LevelSyncData other)
		{
			return _levelID == other._levelID && AccuracyAwardGiven == other.AccuracyAwardGiven &&
				CompletionTimeAwardGiven == other.CompletionTimeAwardGiven &&
				BonusItemsAwardGiven == other.BonusItemsAwardGiven && LeaderboardIndex == other.LeaderboardIndex &&
				Stars == other.Stars && Score == other.Score;
		}

		public void Replace (LevelSyncData other)
		{
			_levelID = other._levelID;
			AccuracyAwardGiven = other.AccuracyAwardGiven;
			CompletionTimeAwardGiven = other.CompletionTimeAwardGiven;
			BonusItemsAwardGiven = other.BonusItemsAwardGiven;
			LeaderboardIndex = other.LeaderboardIndex;
			Stars = other.Stars;
			Score = other.Score;
		}
	}
}
