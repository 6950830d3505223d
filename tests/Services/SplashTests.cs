/*
 * Runs the host program's splash scene through Host and follows it to the menu. The login and skip
 * buttons appear after about one second. Login signs in, syncs the save and reports scores before
 * the menu loads, while skip loads the menu without signing in. StartSplash registers the scenes,
 * replaces the menu load with a flag, and pulls the buttons and loading text out of
 * SplashManager's private fields by name. Save files written before the scene starts put corrupt
 * and newer-build saves through the same path.
 */
using System.Collections.Generic;
using System.IO;
using Ixrito;
using Ixrito.GPG;
using Ixrito.Language;
using Ixrito.Persistence;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace Tests.Services
{
	public class SplashTests
	{
		List<string> _log = new List<string> ();
		bool _menuLoaded;
		Ixrito.UI.Touch _login;
		Ixrito.UI.Touch _skip;
		TextMesh _loadingText;

		// The host program's splash scene, its menu scene only noted.
		void StartSplash ()
		{
			Host.Log = _log.Add;
			SkyWriterHost.Scenes.Register ();
			// The menu scene only sets a flag, so the test sees the moment the splash hands over.
			Host.RegisterScene (SkyWriterHost.Scenes.MENU, () => _menuLoaded = true);
			SkyWriterHost.Scenes.Start ();
			SplashManager splash = Object.FindObjectsOfType<SplashManager> ()[0];
			_login = (Ixrito.UI.Touch)Tests.Menus.MenuScene.Get (splash, "_loginButton");
			_skip = (Ixrito.UI.Touch)Tests.Menus.MenuScene.Get (splash, "_skipButton");
			// The loading-text object keeps an array of TextMesh; the first one is checked for the
			// status text.
			_loadingText = ((TextMesh[])Tests.Menus.MenuScene.Get (Tests.Menus.MenuScene.Get (splash, "_loadingText"), "_text"))[0];
		}

		[Fact]
		public void LoginSyncsSaveReportsScoresThenLoadsMenu ()
		{
			Host.Reset ();
			// Three bytes cannot be read as a save, so loading logs the corrupt-file event and
			// falls back to the default 25 blocks.
			File.WriteAllBytes (Path.Combine (Application.persistentDataPath, "persist.bin"), new byte[] { 1, 2, 3 });
			StartSplash ();
			// Two frames let the splash load the save before the test changes its data.
			Host.Frame ();
			Host.Frame ();
			Assert.Contains ("Analytics: Save.File.Corrupt", _log);
			Assert.Equal (25, PersistenceManager<SyncData>.Data.Blocks);
			LevelSyncData level = PersistenceManager<SyncData>.Data.GetLevelStats ("D0_007");
			level.LeaderboardIndex = 6;
			level.Score = 300;
			PersistenceManager<SyncData>.Data.UnlockedAchievements.UnLock ("ACHIEVEMENT_ID_PLACEHOLDER_1");

			// The buttons are still hidden at 0.9 seconds and shown by 1.1.
			Host.Run (0.9f);
			Assert.False (_login.gameObject.activeSelf);
			Host.Run (0.2f);
			Assert.True (_login.gameObject.activeSelf && _skip.gameObject.activeSelf);

			Host.Click (_login.gameObject);
			Host.Frame ();
			Assert.False (_login.gameObject.activeSelf);
			// On the login path the status reads Syncing, while the skip path keeps Loading.
			Assert.Equal ("Syncing...", _loadingText.text);
			Assert.True (Host.RunUntil (() => _menuLoaded, 5f));

			Assert.True (GPGInterface.IsAuthenticated ());
			// The synced cloud copy ends up under SavedGames in the data path.
			Assert.True (File.Exists (Path.Combine (Application.persistentDataPath, "SavedGames", "persist.bin")));
			Assert.Contains ("GPG: report score 300 to PLACEHOLDER_ID_leaderboard_contract_7", _log);
			Assert.Contains ("GPG: unlock achievement ACHIEVEMENT_ID_PLACEHOLDER_1", _log);
			PersistenceManager<SyncData>.Load ();
			Assert.False (PersistenceManager<SyncData>.Data.ReportedAchievements.IsItemLocked ("ACHIEVEMENT_ID_PLACEHOLDER_1"));
		}

		[Fact]
		public void SkipOrFailedSignInLoadsMenuWithoutSync ()
		{
			Host.Reset ();
			StartSplash ();
			Host.Run (1.1f);
			Host.Click (_skip.gameObject);
			Assert.True (Host.RunUntil (() => _menuLoaded, 5f));
			Assert.Equal ("Loading...", _loadingText.text);
			Assert.DoesNotContain (_log, line => line.StartsWith ("GPG: sign"));

			// AutoLogin from an earlier sign-in: the next start signs in at once, here with no network.
			GPGInterface.Login ();
			Host.Reset (Application.persistentDataPath);
			Host.Reachability = NetworkReachability.NotReachable;
			try
			{
				_menuLoaded = false;
				StartSplash ();
				Assert.True (Host.RunUntil (() => _menuLoaded, 5f));
				Assert.False (_login.gameObject.activeSelf);
				Assert.Contains ("GPG: sign-in failed, no network", _log);
				Assert.DoesNotContain (_log, line => line.StartsWith ("GPG: read saved game"));
				Assert.Equal ("Loading...", _loadingText.text);
			}
			finally
			{
				Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			}
		}

		[Fact]
		public void ASaveFromANewerBuildSignsOutAndStartsFromADefaultSave ()
		{
			Host.Reset ();
			GPGInterface.Login ();
			string file = Path.Combine (Application.persistentDataPath, "persist.bin");
			// By the test's own terms this file counts as a save from a newer build: the splash
			// signs out, clears AutoLogin and overwrites the file with a default save, whose first
			// byte is checked below.
			File.WriteAllBytes (file, new byte[] { 2, 0, 0, 0, 9, 9, 9 });
			StartSplash ();
			Host.Frame ();
			Host.Frame ();
			Assert.False (GPGInterface.IsAuthenticated () || GPGInterface.AutoLogin);
			Assert.Equal (25, PersistenceManager<SyncData>.Data.Blocks);
			Assert.Equal (1, File.ReadAllBytes (file)[0]);
		}
	}
}
