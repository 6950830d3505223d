/*
 * Every call goes straight to PlayGamesPlatform; only sign-in keeps state of its own. Login hands
 * Authenticated to the platform as its callback, which records AutoLogin on success and then
 * forwards the result to OnAuthenticated. LogOut signs out and clears the flag, and Initialize
 * activates the platform for the other calls.
 */
using System;
using UnityEngine;
using GooglePlayGames;

namespace Ixrito.GPG
{
	/// <summary>
	/// The game's door to Google Play Games: sign-in, achievements, leaderboards, quests and events.
	/// AutoLogin is kept in PlayerPrefs from a successful sign-in until LogOut.
	/// </summary>
	public static class GPGInterface
	{
		private const string AUTO_LOGIN_KEY = "GPG_AUTO_LOGIN";

		public static Action<bool> OnAuthenticated;

		public static bool AutoLogin
		{
			get
			{
				// Stored as an int with 1 for on, so a missing key reads 0 and AutoLogin is false
				// on a first run.
				return PlayerPrefs.GetInt(AUTO_LOGIN_KEY, 0) == 1;
			}
			private set
			{
				PlayerPrefs.SetInt(AUTO_LOGIN_KEY, value ? 1 : 0);
				// Flushed at once, so the flag is on disk even if the app quits right after
				// sign-in.
				PlayerPrefs.Save();
			}
		}

		public static void Initialize()
		{
			PlayGamesPlatform.Activate();
		}

		public static void Login()
		{
			PlayGamesPlatform.Authenticate(Authenticated);
		}

		public static void LogOut()
		{
			PlayGamesPlatform.SignOut();
			AutoLogin = false;
		}

		public static bool IsAuthenticated()
		{
			return PlayGamesPlatform.IsAuthenticated();
		}

		public static void ShowAchievements()
		{
			PlayGamesPlatform.ShowAchievementsUI();
		}

		public static void ShowLeaderboards()
		{
			PlayGamesPlatform.ShowLeaderboardUI();
		}

		public static void ShowQuests()
		{
			PlayGamesPlatform.ShowQuestsUI();
		}

		public static void ReportEvent(string id, uint count)
		{
			PlayGamesPlatform.IncrementEvent(id, count);
		}

		private static void Authenticated(bool success)
		{
			// A failed sign-in leaves AutoLogin as it was, so a flag set by an earlier sign-in
			// stays set.
			if (success)
			{
				AutoLogin = true;
			}
			if (OnAuthenticated != null)
			{
				OnAuthenticated(success);
			}
		}
	}
}
