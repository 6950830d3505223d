/*
 * Simulates two devices sharing one cloud save folder. Each device start resets Host to its own
 * temp data path, loads the local save and signs in. Sync then runs a fresh GPGSyncData component
 * until it reports its reset, save and newer flags. The shared cloud folder is passed through the
 * GPG_SAVED_GAMES_DIR environment variable, which a finally block clears.
 */
using System;
using System.IO;
using Ixrito.GPG;
using Ixrito.Persistence;
using UnityEngine;
using Xunit;

namespace Tests.Services
{
	public class CloudSaveTests
	{
		/// <summary>
		/// Expression-bodied, so each read picks up whatever data object the latest Load put in
		/// place.
		/// </summary>
		static SyncData Data => PersistenceManager<SyncData>.Data;

		// One start of the game on a device: its own data path, the shared cloud, signed in.
		static void StartDevice (string path)
		{
			Host.Reset (path);
			PersistenceManager<SyncData>.Load ();
			GPGInterface.Login ();
		}

		static (bool reset, bool save, bool newer) Sync ()
		{
			(bool, bool, bool)? result = null;
			GPGSyncData sync = new GameObject ("Sync").AddComponent<GPGSyncData> ();
			sync.OnSyncDone += (reset, save, newer) => result = (reset, save, newer);
			sync.Sync (Data);
			Assert.True (Host.RunUntil (() => result != null, 1f));
			return result.Value;
		}

		static string TempFolder ()
		{
			// A new GUID per call gives each device and each cloud folder its own directory, so
			// runs never share files.
			return Path.Combine (Path.GetTempPath (), "cloud-" + Guid.NewGuid ().ToString ("N"));
		}

		[Fact]
		public void TwoDevicesShareOneCloudSave ()
		{
			string a = TempFolder (), b = TempFolder ();
			Environment.SetEnvironmentVariable ("GPG_SAVED_GAMES_DIR", TempFolder ());
			try
			{
				StartDevice (a);
				// A fresh save holds 25 blocks, so device A saves 125.
				PersistenceManager<SyncData>.AddBlocks (100);
				PersistenceManager<SyncData>.Save ();
				// Reset false and save true: A keeps its data and writes it to the cloud.
				Assert.Equal ((false, true, false), Sync ());
				Assert.True (Data.IsEqual (GPGSync<SyncData>.LastSyncedData, false));

				StartDevice (b);
				// B starts fresh, takes A's cloud save (reset true) and ends with A's 125 blocks.
				Assert.Equal ((true, true, false), Sync ());
				Assert.Equal (125, Data.Blocks);
				Assert.True (Data.IsEqual (GPGSync<SyncData>.LastSyncedData, false));
			}
			finally
			{
				Environment.SetEnvironmentVariable ("GPG_SAVED_GAMES_DIR", null);
			}
		}

		[Fact]
		public void LaterSaveWinsSameSaveStaysAndNewerBuildIsLeftAlone ()
		{
			string a = TempFolder (), b = TempFolder (), cloud = TempFolder ();
			Environment.SetEnvironmentVariable ("GPG_SAVED_GAMES_DIR", cloud);
			try
			{
				StartDevice (a);
				Sync ();
				PersistenceManager<SyncData>.Save (false);
				StartDevice (b);
				Sync ();
				PersistenceManager<SyncData>.Save (false);
				// Both devices already match the cloud, so this sync changes nothing.
				Assert.Equal ((false, false, false), Sync ());

				// Device B saves later: its save goes up, and device A takes it on its next sync.
				PersistenceManager<SyncData>.AddBlocks (10);
				PersistenceManager<SyncData>.Save ();
				Assert.Equal ((false, false, false), Sync ());
				StartDevice (a);
				Assert.Equal ((true, true, false), Sync ());
				// 25 + 10 = 35, the count from B's save.
				Assert.Equal (35, Data.Blocks);

				// A cloud save from a newer build is neither read nor overwritten.
				byte[] newer = BitConverter.GetBytes (Data.SaveVersion + 1);
				File.WriteAllBytes (Path.Combine (cloud, "persist.bin"), newer);
				PersistenceManager<SyncData>.AddBlocks (1);
				PersistenceManager<SyncData>.Save ();
				Assert.Equal ((false, false, true), Sync ());
				Assert.Equal (newer, File.ReadAllBytes (Path.Combine (cloud, "persist.bin")));
				// 35 + 1 = 36: the local save is kept as it was.
				Assert.Equal (36, Data.Blocks);

				// Signed out, nothing is read or written.
				GPGInterface.LogOut ();
				Assert.Equal ((false, false, false), Sync ());
				Assert.Equal (newer, File.ReadAllBytes (Path.Combine (cloud, "persist.bin")));
			}
			finally
			{
				Environment.SetEnvironmentVariable ("GPG_SAVED_GAMES_DIR", null);
			}
		}
	}
}
