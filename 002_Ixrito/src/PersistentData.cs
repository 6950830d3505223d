using Ixrito.Persistence;
using SkyWriter.Controls;

/// <summary>
/// The player's selections under one name: the plane and level are LocalData's, the rest are the
/// synced SyncData values. Setting one marks its store dirty.
/// </summary>
public static class PersistentData
{
	public static bool Reload;		// the save was replaced by a sync: load it again

	public static string PlaneModel
	{
		get
		{
			return LocalData.PlaneModel;
		}
		set
		{
			LocalData.PlaneModel = value;
			LocalData.Dirty = true;
		}
	}

	public static string SelectedPilot
	{
		get
		{
			return PersistenceManager<SyncData>.Data.SelectedPilot;
		}
		set
		{
			PersistenceManager<SyncData>.Data.SelectedPilot = value;
			PersistenceManager<SyncData>.SetDirty ();
		}
	}

	public static string Trail
	{
		get
		{
			return PersistenceManager<SyncData>.Data.Trail;
		}
		set
		{
			PersistenceManager<SyncData>.Data.Trail = value;
			PersistenceManager<SyncData>.SetDirty ();
		}
	}

	public static MODE ControlMode
	{
		get
		{
			return PersistenceManager<SyncData>.Data.ControlMode;
		}
		set
		{
			PersistenceManager<SyncData>.Data.ControlMode = value;
			PersistenceManager<SyncData>.SetDirty ();
		}
	}

	public static void SetSelectedLevel (string level, string nextLevel)
	{
		LocalData.SelectedLevel = level;
		LocalData.Dirty = true;
		SessionData.NextLevel = nextLevel;
	}

	public static void SetOutfit (string pilot, string outfit)
	{
		PersistenceManager<SyncData>.Data.SetOutfit (pilot, outfit);
		PersistenceManager<SyncData>.SetDirty ();
	}

	public static void SetSkin (string plane, string skin)
	{
		PersistenceManager<SyncData>.Data.SetSkin (plane, skin);
		PersistenceManager<SyncData>.SetDirty ();
	}
}
