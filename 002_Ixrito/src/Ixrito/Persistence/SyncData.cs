/*
 * Holds the player's synced save on top of SyncDataBase: smoke trail, selected pilot, control
 * mode, per-plane paint jobs, per-level stats, per-pilot outfits, two achievement banks and a
 * tutorial step. Save and Load stream these after the base fields in one fixed order, and Load
 * stops after the base fields when the file's version is newer. Replace and Merge copy every part
 * from another instance, SetToDefault rebuilds them, and the getters fall back to default IDs. The
 * two Verify methods check stored paint jobs and outfits against Items locks and then discard or
 * reseed entries.
 */
using System;
using System.IO;

namespace Ixrito.Persistence
{
	public class SyncData : SyncDataBase
	{
		private const int VERSION = 1;
		private const int _defaultBlocksAmount = 25;
		/// <summary>
		/// Set on every Load: true only when the file's version is newer than VERSION, and then the
		/// fields after the base ones keep whatever values they had before.
		/// </summary>
		public bool SaveFileNewerLogoutAndReset;
		public const string DEFAULT_LEVEL = "T_001";
		public const string DEFAULT_NEXT_LEVEL = "T_002";

		private const string PLANE_PREFIX = "Plane";
		private const string PILOT_PREFIX = "Pilot";
		private const string OUTFIT_PREFIX = "Outfit";

		public const string DEFAULT_PLANE = "Plane001";
		private const string DEFAULT_PILOT = "Pilot001";
		private const string DEFAULT_SMOKE = "Smoke001";
		private const string DEFAULT_PAINTJOB = "PaintJob001";
		public const string DEFAULT_BACKGROUND = "BCK_001";

		public SkyWriter.Controls.MODE ControlMode;
		public string Trail = DEFAULT_SMOKE;
		public string SelectedPilot = DEFAULT_PILOT;

		/// <summary>
		/// Keyed collections: level stats by level ID, paint jobs by plane ID and outfits by pilot
		/// ID, which is how the GetItem(id) lookups below use them.
		/// </summary>
		private PersistentItemCollection<LevelSyncData> _lvlStats = new PersistentItemCollection<LevelSyncData> ();
		private PersistentItemCollection<PlaneConfig> _planeConfig = new PersistentItemCollection<PlaneConfig> ();
		private PersistentItemCollection<PilotGetup> _getUp = new PersistentItemCollection<PilotGetup>();

		public ItemBank UnlockedAchievements = new ItemBank ();
		public ItemBank ReportedAchievements = new ItemBank ();
		public SkyWriter.TutorialSyncData Tutorial = new SkyWriter.TutorialSyncData ();

		public override string FileName 
		{
			get 
			{
				return "persist.bin";
			}
		}

		public override int SaveVersion 
		{
			get 
			{
				return VERSION;
			}
		}

		public override int DefaultBlocksAmount {
			get {
				return _defaultBlocksAmount;
			}
		}
	

		/// <summary>
		/// The field order here is the file format, and Load reads in exactly this order, so a
		/// field added or moved in one method must be mirrored in the other.
		/// </summary>
		public override void Save (BinaryWriter bw)
		{
			base.Save (bw);
			bw.Write (Trail);
			bw.Write (SelectedPilot);
			bw.Write ((int) ControlMode);
			_planeConfig.Save (bw);
			_lvlStats.Save (bw);
			_getUp.Save (bw);
			UnlockedAchievements.Save (bw);
			ReportedAchievements.Save (bw);
			Tutorial.Save (bw);
		}

		public override void Load (BinaryReader br)
		{
			base.Load (br);
			// A file written by a newer save version is not read further; the flag is set so the
			// splash can sign out and start from a default save.
			if (Version > VERSION) 
			{
				SaveFileNewerLogoutAndReset = true;
			} 
			else 
			{
				SaveFileNewerLogoutAndReset = false;
				Trail = br.ReadString ();
				SelectedPilot = br.ReadString ();
				// The stored mode is read so the stream stays aligned with what Save wrote, then
				// the mode is set to DIRECT regardless of the stored value.
				ControlMode = (SkyWriter.Controls.MODE) br.ReadInt32 ();
				ControlMode = SkyWriter.Controls.MODE.DIRECT;
				_planeConfig.Load (br);
				_lvlStats.Load (br);
				_getUp.Load (br);
				UnlockedAchievements.Load (br);
				ReportedAchievements.Load (br);
				Tutorial.Load (br);
			}
		}

		/// <summary>
		/// The collections are replaced with new instances, so a collection obtained earlier from
		/// GetLevelStats() no longer belongs to this object afterwards.
		/// </summary>
		public override void SetToDefault (string googleID)
		{
			base.SetToDefault (googleID);
			Trail = DEFAULT_SMOKE;
			SelectedPilot = DEFAULT_PILOT;
			ControlMode = SkyWriter.Controls.MODE.DIRECT;
			_lvlStats = new PersistentItemCollection<LevelSyncData> ();
			_planeConfig = new PersistentItemCollection<PlaneConfig> ();
			_getUp = new PersistentItemCollection<PilotGetup>();
			SetGetUpsToDefault ();
			UnlockedAchievements = new ItemBank ();
			ReportedAchievements = new ItemBank ();
			Tutorial = new SkyWriter.TutorialSyncData ();
		}

		public override void Replace (SyncDataBase data)
		{
			base.Replace (data);
			// A SyncDataBase that is not a SyncData makes this cast throw InvalidCastException
			// after base.Replace has already run.
			SyncData d = (SyncData)data;
			Trail = d.Trail;
			SelectedPilot = d.SelectedPilot;
			ControlMode = d.ControlMode;
			_planeConfig.Replace (d._planeConfig);
			_lvlStats.Replace (d._lvlStats);
			_getUp.Replace (d._getUp);
			UnlockedAchievements.Replace (d.UnlockedAchievements);
			ReportedAchievements.Replace (d.ReportedAchievements);
			Tutorial.Replace (d.Tutorial);
		}

		/// <summary>
		/// There is no field-by-field merge: the incoming data overwrites everything, exactly as
		/// Replace does.
		/// </summary>
		public override void Merge (SyncDataBase newData)
		{
			Replace (newData);
		}

		public bool IsEqual (SyncData otherData, bool excludeSaveTag)
		{
			bool sameData = true;

			// excludeSaveTag only reaches the base comparison, and the || chain stops at the first
			// part that differs.
			if (!base.IsEqual (otherData, excludeSaveTag) ||
				!Trail.Equals (otherData.Trail) ||
			    !SelectedPilot.Equals (otherData.SelectedPilot) ||
			    !_planeConfig.IsEqual (otherData._planeConfig) ||
			    !_lvlStats.IsEqual (otherData._lvlStats) ||
			    !_getUp.IsEqual(otherData._getUp) ||
			    !UnlockedAchievements.IsEqual (otherData.UnlockedAchievements) ||
			    !ReportedAchievements.IsEqual (otherData.ReportedAchievements) ||
			    !Tutorial.IsEqual (otherData.Tutorial) ||
				ControlMode != otherData.ControlMode) 
			{
				sameData = false;
			}

			return sameData;
		}

		/// <summary>
		/// Falls back to defaultSkin when the plane has no config; for example, GetSkin("Plane001")
		/// with nothing stored returns "PaintJob001".
		/// </summary>
		public string GetSkin (string planeID, string defaultSkin = DEFAULT_PAINTJOB)
		{
			string paintJob = defaultSkin;
			PlaneConfig p;
			if(_planeConfig.GetItem (planeID, out p))
			{
				paintJob = p.SkinID;
			}
			return paintJob;
		}

		public void SetSkin(string planeID, string skinID)
		{
			_planeConfig.SetItem (new PlaneConfig (planeID,skinID));
		}

		/// <summary>
		/// Reading stats for an unknown level creates and adds an empty entry, so that entry is
		/// written out on the next Save.
		/// </summary>
		public LevelSyncData GetLevelStats(string levelID)
		{
			LevelSyncData stats = null;
			if (!_lvlStats.GetItem (levelID, out stats)) 
			{
				stats = new LevelSyncData (levelID);
				_lvlStats.AddItem (stats);
			}
			return stats;
		}

		/// <summary>
		/// Returns the live collection, so changes made through it affect what Save writes.
		/// </summary>
		public PersistentItemCollection<LevelSyncData> GetLevelStats()
		{
			return _lvlStats;
		}

		public void SetLevelStats(LevelSyncData stats)
		{
			_lvlStats.SetItem (stats);
		}

		public string GetOutfit(string pilot)
		{
			// A pilot without a stored entry gets Outfit001.
			string outfit = OUTFIT_PREFIX + "001";
			PilotGetup p;
			if(_getUp.GetItem (pilot, out p))
			{
				outfit = p.Outfit;
			}
			return outfit;
		}

		public void SetOutfit(string pilot, string outfit)
		{
			_getUp.SetItem (new PilotGetup(pilot,outfit));
		}

		//Safeguard against tampering of the save file locally.
		public bool VerifyPlaneSkins()
		{
			bool allLegal = true;
			// An entry is flagged when Items reports its plane as not locked while IsItemLocked
			// reports its skin as locked. A single flagged entry discards every plane config, so
			// all planes fall back to their default skin through GetSkin, and the method returns
			// false.
			int count = _planeConfig.TotalItems ();
			for (int i = 0; i < count; i++) 
			{
				PlaneConfig p = _planeConfig.GetItem (i);
				// Only plan IDs for non-locked planes are legal.
				// Only paint ids for cosmetic IDs which have been unlocked are legal.
				if(!Items.IsItemLocked(p.PlaneID) && IsItemLocked(p.SkinID))
				{
					allLegal = false;
				}
			}
			if(!allLegal)
			{
				_planeConfig = new PersistentItemCollection<PlaneConfig>();
			}
			return allLegal;
		}

		//Safe guard against tampering of the save file locally.
		public bool VerifyOutfits()
		{
			bool allLegal = true;
			int count = _getUp.TotalItems ();
			for (int i = 0; i < count; i++) 
			{
				PilotGetup p = _getUp.GetItem (i);
				// A locked outfit on any entry reseeds the two default entries, and entries for
				// other pilots stay in the collection.
				if (IsItemLocked (p.Outfit)) 
				{
					SetGetUpsToDefault ();
				}
			}
			return allLegal;
		}

		// Items unlocked by default are never in the bank: the default paint job and the outfits
		// SetGetUpsToDefault seeds count as unlocked.
		private bool IsItemLocked(string itemID)
		{
			return itemID != DEFAULT_PAINTJOB && itemID != OUTFIT_PREFIX + "001" && itemID != OUTFIT_PREFIX + "002" && Items.IsItemLocked (itemID);
		}

		private void SetGetUpsToDefault()
		{
			for (int i = 0; i < 2; i++) 
			{
				// For i = 0 and 1, (i + 1).ToString("D3") gives "001" and "002", which produces
				// Pilot001 with Outfit001 and Pilot002 with Outfit002.
				_getUp.SetItem (new PilotGetup (PILOT_PREFIX + (i + 1).ToString ("D3"),OUTFIT_PREFIX + (i + 1).ToString ("D3")));
			}
		}
	}
}
