/*
 * Typed object store of background settings that adds a lookup by lock ID over the inherited
 * ObjectList.
 */
using Ixrito;
using Ixrito.GPG;
using Ixrito.ResourceManagement;
using Ixrito.Persistence;

public class BackgroundStore : ObjectStore<BackgroundSetting>
{
    protected override string ResourcePath
    {
		get {return "Backgrounds/Background";}
	}

    public BackgroundSetting GetBackground(string id)
    {
        bool found = false;
        BackgroundSetting _background = null;

        // Linear scan that stops at the first match, so duplicate IDs resolve to the lowest index
        // and a miss returns null.
        for (int i = 0; !found && i < ObjectList.Count; i++)
        {
            if(ObjectList[i].Lock.ID.CompareTo(id) == 0)
            {
                _background = ObjectList[i];
                found = true;
            }
        }
        return _background;
    }
}
