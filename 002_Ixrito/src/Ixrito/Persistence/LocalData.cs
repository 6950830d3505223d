/*
 * Three menu selections are kept as PlayerPrefs strings under fixed keys. Load reads each one,
 * falls back to the SyncData default when a key is absent, and clears Dirty. Save writes all three
 * and flushes.
 */
using UnityEngine;

namespace Ixrito.Persistence
{
	/// <summary>
	/// Selections kept on this device only (not synced). Callers set Dirty when they change one.
	/// </summary>
	public static class LocalData
	{
		private const string LEVEL_KEY = "SW_LEVEL";
		private const string BACKGROUND_KEY = "SW_BACKGROUND";
		private const string PLANE_KEY = "SW_PLANE";

		public static string SelectedLevel = SyncData.DEFAULT_LEVEL;
		public static string SelectedBackground = SyncData.DEFAULT_BACKGROUND;
		public static string PlaneModel = SyncData.DEFAULT_PLANE;
		public static bool Dirty;

		public static void Load ()
		{
			SelectedLevel = PlayerPrefs.GetString (LEVEL_KEY, SyncData.DEFAULT_LEVEL);
			SelectedBackground = PlayerPrefs.GetString (BACKGROUND_KEY, SyncData.DEFAULT_BACKGROUND);
			PlaneModel = PlayerPrefs.GetString (PLANE_KEY, SyncData.DEFAULT_PLANE);
			Dirty = false;
		}

		/// <summary>
		/// Dirty is not cleared here, unlike in Load.
		/// </summary>
		public static void Save ()
		{
			PlayerPrefs.SetString (LEVEL_KEY, SelectedLevel);
			PlayerPrefs.SetString (BACKGROUND_KEY, SelectedBackground);
			PlayerPrefs.SetString (PLANE_KEY, PlaneModel);
			PlayerPrefs.Save ();
		}

		/// <summary>
		/// This writes no PlayerPrefs and does not set Dirty, so the defaults are only kept once
		/// Save runs.
		/// </summary>
		public static void SetToDefault ()
		{
			SelectedLevel = SyncData.DEFAULT_LEVEL;
			SelectedBackground = SyncData.DEFAULT_BACKGROUND;
			PlaneModel = SyncData.DEFAULT_PLANE;
		}
	}
}
