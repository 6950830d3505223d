/*
 * Exercises the save system through PersistenceManager<SyncData>, PersistentData, LocalData and
 * Tutorial against the host's data folder, with each test starting from Host.Reset. The tests
 * cover the first start's defaults, a full save and reload, refused files, the forced control
 * mode, block payments for item locks, dirty tracking, the undoing of paints and outfits the
 * player does not own, device-only selections, and forward-only tutorial steps. Data is read again
 * on every use, so after each Load it names whatever object that Load put in place.
 */
using System;
using System.IO;
using System.Text;
using Ixrito.Persistence;
using SkyWriter;
using SkyWriter.Controls;
using UnityEngine;
using Xunit;

namespace Tests.SaveData
{
	public class SaveDataTests
	{
		static string SavePath => Path.Combine (Application.persistentDataPath, "persist.bin");
		/// <summary>
		/// A property rather than a cached field, so that after a Load it returns the newly loaded
		/// object.
		/// </summary>
		static SyncData Data => PersistenceManager<SyncData>.Data;

		/// <summary>
		/// Builds an ItemLock on a new GameObject so the unlock checks can be given an ID, a price
		/// and a default-unlocked flag.
		/// </summary>
		static ItemLock Lock (string id, int price, bool unlockedByDefault = false)
		{
			ItemLock itemLock = new GameObject (id).AddComponent<ItemLock> ();
			itemLock.ID = id;
			itemLock.BlockPrice = price;
			itemLock.UnlockedByDefault = unlockedByDefault;
			return itemLock;
		}

		[Fact]
		public void FirstStartWritesDefaultSave ()
		{
			Host.Reset ();
			// With no file present, this Load writes the default save that the checks below read
			// back.
			PersistenceManager<SyncData>.Load ();
			LocalData.Load ();

			Assert.True (File.Exists (SavePath));
			Assert.True (PersistenceManager<SyncData>.RunForTheFirstTime);
			Assert.Equal (25, Data.Blocks);
			Assert.Equal ("Smoke001", PersistentData.Trail);
			Assert.Equal ("Pilot001", PersistentData.SelectedPilot);
			Assert.Equal ("Outfit001", Data.GetOutfit ("Pilot001"));
			Assert.Equal ("Outfit002", Data.GetOutfit ("Pilot002"));
			Assert.Equal (MODE.DIRECT, PersistentData.ControlMode);
			Assert.Equal ("T_001", LocalData.SelectedLevel);
			Assert.Equal ("BCK_001", LocalData.SelectedBackground);
			Assert.Equal ("Plane001", PersistentData.PlaneModel);

			// The second Load finds the file written by the first, so RunForTheFirstTime turns
			// false and the defaults survive the round trip.
			PersistenceManager<SyncData>.Load ();
			Assert.False (PersistenceManager<SyncData>.RunForTheFirstTime);
			Assert.Equal ("Outfit002", Data.GetOutfit ("Pilot002"));
		}

		[Fact]
		public void SaveThenLoadGivesBackEveryField ()
		{
			Host.Reset ();
			PersistenceManager<SyncData>.Load ();
			PersistenceManager<SyncData>.AddBlocks (40);
			PersistenceManager<SyncData>.UnlockItem ("Plane002", true);
			PersistentData.SetSkin ("Plane002", "PaintJob003");
			PersistentData.SetOutfit ("Pilot002", "Outfit004");
			PersistentData.Trail = "Smoke003";
			PersistentData.SelectedPilot = "Pilot002";
			LevelSyncData stats = Data.GetLevelStats ("D0_002");
			stats.AccuracyAwardGiven = true;
			stats.LeaderboardIndex = 1;
			stats.Stars = 2;
			stats.Score = 1234;
			Data.UnlockedAchievements.UnLock ("ACHIEVEMENT_1");
			Data.ReportedAchievements.UnLock ("ACHIEVEMENT_2");
			Tutorial tutorial = new Tutorial ();
			tutorial.Initialize (Data.Tutorial);
			tutorial.CompleteStep (2);
			// Keeps the object that was written, so that it can be compared field by field with
			// the separate object that the next Load builds.
			SyncData saved = Data;
			PersistenceManager<SyncData>.SaveIfDirty (true);

			PersistenceManager<SyncData>.Load ();

			Assert.NotSame (saved, Data);
			Assert.True (Data.IsEqual (saved, false));
			// The default 25 blocks plus the 40 added gives 65.
			Assert.Equal (65, Data.Blocks);
			Assert.False (Data.Items.IsItemLocked ("Plane002"));
			Assert.Equal ("PaintJob003", Data.GetSkin ("Plane002"));
			Assert.Equal ("Outfit004", Data.GetOutfit ("Pilot002"));
			Assert.Equal ("Smoke003", PersistentData.Trail);
			Assert.Equal ("Pilot002", PersistentData.SelectedPilot);
			Assert.Equal (1234, Data.GetLevelStats ("D0_002").Score);
			Assert.True (Data.GetLevelStats ("D0_002").AccuracyAwardGiven);
			Assert.False (Data.UnlockedAchievements.IsItemLocked ("ACHIEVEMENT_1"));
			// CompleteStep(2) moves the stored step to 3, one past the completed step.
			Assert.Equal (3, Data.Tutorial.Step);
		}

		[Fact]
		public void LoadRejectsNewerTruncatedAndCorruptFiles ()
		{
			Host.Reset ();
			PersistenceManager<SyncData>.Load ();
			PersistenceManager<SyncData>.AddBlocks (5);
			PersistenceManager<SyncData>.Save ();
			byte[] good = File.ReadAllBytes (SavePath);

			// a newer version: only the version is read, the flag tells the caller to reset
			File.WriteAllBytes (SavePath, BitConverter.GetBytes (2));
			PersistenceManager<SyncData>.Load ();
			Assert.True (Data.SaveFileNewerLogoutAndReset);

			File.WriteAllBytes (SavePath, good);
			PersistenceManager<SyncData>.Load ();
			Assert.False (Data.SaveFileNewerLogoutAndReset);
			SyncData loaded = Data;

			// Half the file ends the read partway through. Load throws and leaves the earlier
			// object in Data.
			File.WriteAllBytes (SavePath, good [..(good.Length / 2)]);
			Assert.ThrowsAny<Exception> (() => PersistenceManager<SyncData>.Load ());
			Assert.Same (loaded, Data);

			// the trail's length prefix now claims more bytes than the file holds
			byte[] corrupt = (byte[])good.Clone ();
			// Latin1 maps each byte to one char, so the char index is also the byte index. The
			// byte just before the text is its length prefix.
			int trail = Encoding.Latin1.GetString (corrupt).IndexOf ("Smoke001") - 1;
			corrupt [trail] = 0x7f;
			File.WriteAllBytes (SavePath, corrupt);
			Assert.ThrowsAny<Exception> (() => PersistenceManager<SyncData>.Load ());

			// what SplashManager does with a load that throws
			PersistenceManager<SyncData>.Data = new SyncData ();
			// Resetting to defaults and saving replaces the bad file, so the next Load reads 25
			// blocks again.
			PersistenceManager<SyncData>.Data.SetToDefault ("none");
			PersistenceManager<SyncData>.Save ();
			PersistenceManager<SyncData>.Load ();
			Assert.Equal (25, Data.Blocks);
		}

		[Fact]
		public void LoadAlwaysEndsInDirectControls ()
		{
			Host.Reset ();
			PersistenceManager<SyncData>.Load ();
			// STICK is saved, but the Load below still ends in DIRECT.
			PersistentData.ControlMode = MODE.STICK;
			PersistenceManager<SyncData>.SaveIfDirty (true);

			PersistenceManager<SyncData>.Load ();

			Assert.Equal (MODE.DIRECT, PersistentData.ControlMode);
		}

		[Fact]
		public void BlocksPayForUnlocks ()
		{
			Host.Reset ();
			PersistenceManager<SyncData>.Load ();
			// Starts at -1 so that a missing OnBlocksChanged call cannot pass for a real value.
			int reported = -1;
			Action<int> handler = blocks => reported = blocks;
			PersistenceManager<SyncData>.OnBlocksChanged += handler;
			try
			{
				PersistenceManager<SyncData>.AddBlocks (10);
				// 25 + 10 = 35, and the event reports the new total.
				Assert.Equal (35, Data.Blocks);
				Assert.Equal (35, reported);

				ItemLock plane = Lock ("Plane002", 30);
				Assert.True (PersistenceManager<SyncData>.ItemIsLocked (plane));
				Assert.True (PersistenceManager<SyncData>.UnlockItemWithBlocks (plane));
				Assert.False (PersistenceManager<SyncData>.ItemIsLocked (plane));
				// 35 - 30 = 5 after paying for Plane002.
				Assert.Equal (5, Data.Blocks);
				Assert.Equal (5, reported);

				ItemLock dear = Lock ("Plane003", 6);
				// A price of 6 against 5 blocks is refused, and the balance and the lock stay as
				// they were.
				Assert.False (PersistenceManager<SyncData>.UnlockItemWithBlocks (dear));
				Assert.True (PersistenceManager<SyncData>.ItemIsLocked (dear));
				Assert.Equal (5, Data.Blocks);

				// UnlockedByDefault makes the item read as unlocked even though it was never
				// unlocked in the save.
				Assert.False (PersistenceManager<SyncData>.ItemIsLocked (Lock ("Plane001", 25, true)));
				// Unlocking by ID is enough for the ItemLock carrying that ID to read as unlocked.
				PersistenceManager<SyncData>.UnlockItem ("Plane003", false);
				Assert.False (PersistenceManager<SyncData>.ItemIsLocked (dear));
			}
			finally
			{
				// The event belongs to the type, so the handler is removed even when an assertion
				// fails, or later tests would still call it.
				PersistenceManager<SyncData>.OnBlocksChanged -= handler;
			}
		}

		[Fact]
		public void SaveIfDirtyWritesOnlyChanges ()
		{
			Host.Reset ();
			PersistenceManager<SyncData>.Load ();
			PersistenceManager<SyncData>.Save ();
			SyncData synced = Data;
			PersistenceManager<SyncData>.Load ();

			// Setting Blocks directly does not mark the data dirty, so SaveIfDirty writes nothing
			// and the reload gives back 25.
			Data.Blocks = 99;
			PersistenceManager<SyncData>.SaveIfDirty (true);
			PersistenceManager<SyncData>.Load ();
			Assert.Equal (25, Data.Blocks);
			Assert.True (Data.IsEqual (synced, false));

			// SetDirty forces the next SaveIfDirty to write even though nothing changed.
			PersistenceManager<SyncData>.SetDirty ();
			PersistenceManager<SyncData>.SaveIfDirty (true);
			Assert.False (Data.IsEqual (synced, false));
			Assert.True (Data.IsEqual (synced, true));

			// AddBlocks marks the data dirty on its own: 25 + 1 = 26 is written and read back.
			PersistenceManager<SyncData>.AddBlocks (1);
			PersistenceManager<SyncData>.SaveIfDirty (true);
			PersistenceManager<SyncData>.Load ();
			Assert.Equal (26, Data.Blocks);
			Assert.False (Data.IsEqual (synced, true));
			Assert.False (Data.IsEqual (null, true));
		}

		[Fact]
		public void VerifyUndoesLockedSkinsAndOutfits ()
		{
			Host.Reset ();
			PersistenceManager<SyncData>.Load ();
			PersistenceManager<SyncData>.UnlockItem ("Plane002", true);
			PersistenceManager<SyncData>.UnlockItem ("PaintJob003", true);
			PersistentData.SetSkin ("Plane002", "PaintJob003");
			Assert.True (Data.VerifyPlaneSkins ());
			Assert.Equal ("PaintJob003", Data.GetSkin ("Plane002"));

			// PaintJob004 was never unlocked, so the check returns false and puts back
			// PaintJob001.
			PersistentData.SetSkin ("Plane002", "PaintJob004");
			Assert.False (Data.VerifyPlaneSkins ());
			Assert.Equal ("PaintJob001", Data.GetSkin ("Plane002"));

			// Outfit005 was never unlocked. The outfit check reverts to Outfit001 and returns
			// true.
			PersistentData.SetOutfit ("Pilot001", "Outfit005");
			Assert.True (Data.VerifyOutfits ());
			Assert.Equal ("Outfit001", Data.GetOutfit ("Pilot001"));
		}

		[Fact]
		public void LocalDataKeepsSelectionsOnThisDevice ()
		{
			Host.Reset ();
			PersistenceManager<SyncData>.Load ();
			LocalData.Load ();
			PersistentData.PlaneModel = "Plane003";
			PersistentData.SetSelectedLevel ("D0_002", "D0_003");
			LocalData.SelectedBackground = "BCK_004";
			Assert.True (LocalData.Dirty);
			// The second argument of SetSelectedLevel becomes SessionData.NextLevel.
			Assert.Equal ("D0_003", SessionData.NextLevel);
			LocalData.Save ();

			// Reset is given the same data path, so the values read below come from the file that
			// LocalData.Save wrote.
			Host.Reset (Application.persistentDataPath);
			LocalData.Load ();
			Assert.Equal ("D0_002", LocalData.SelectedLevel);
			Assert.Equal ("BCK_004", LocalData.SelectedBackground);
			// A plane set through PersistentData reads back from LocalData, so it is kept on the
			// device.
			Assert.Equal ("Plane003", LocalData.PlaneModel);

			LocalData.SetToDefault ();
			Assert.Equal ("T_001", LocalData.SelectedLevel);
			Assert.Equal ("BCK_001", LocalData.SelectedBackground);
			Assert.Equal ("Plane001", PersistentData.PlaneModel);
		}

		[Fact]
		public void TutorialStepsOnlyMoveForward ()
		{
			Host.Reset ();
			PersistenceManager<SyncData>.Load ();
			Tutorial tutorial = new Tutorial ();
			tutorial.Initialize (Data.Tutorial);
			// A fresh default save starts the tutorial at step 0.
			Assert.Equal (0, tutorial.Step);

			tutorial.CompleteStep (0);
			tutorial.CompleteStep (1);
			Assert.Equal (2, tutorial.Step);
			// Completing an earlier step does not move the step back, and the shared Data.Tutorial
			// keeps 2.
			tutorial.CompleteStep (0);
			Assert.Equal (2, Data.Tutorial.Step);
			Assert.False (tutorial.IsCompleted ());

			// Completing step 7 is enough for IsCompleted.
			tutorial.CompleteStep (7);
			Assert.True (tutorial.IsCompleted ());
		}
	}
}
