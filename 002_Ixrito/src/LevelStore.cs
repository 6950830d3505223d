/*
 * Object store of level items whose resource path depends on Category, plus the per-level
 * component that holds a lock, a leaderboard index and settings.
 */
using UnityEngine;

using Ixrito;
using Ixrito.GPG;
using Ixrito.ResourceManagement;
using Ixrito.Persistence;

public class LevelStore : ObjectStore<LevelStoreItem>
{
    public string Category = "Diff0";

    protected override string ResourcePath
    {
		// With the default Category "Diff0" this yields "Levels/Diff0/Level".
		get {return "Levels/"+Category+"/Level";}
    }

	protected override void Update()
	{
		base.Update();
	}
}

public class LevelStoreItem : MonoBehaviour
{
    public ItemLock Lock;

    public int LeaderboardIndex;
    [HideInInspector] public LevelSettings Settings;

    void Start()
    {

    }

    void Update()
    {

    }

    [ContextMenu("Set lock")]
    private void SetLock()
    {
		// Reads the last three characters of the name as a number: "Level007" gives
		// LeaderboardIndex 6 and lock ID "D0_007".
		int _index = int.Parse(gameObject.name.Substring(gameObject.name.Length - 3));

		LeaderboardIndex = _index - 1;
		
		Lock.ID = "D0_" + _index.ToString("D3");
    }
}
