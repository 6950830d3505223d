/*
 * Object store of smoke settings under "SmokeSettings/Smoke" that adds a lookup of a smoke setting
 * by its lock ID.
 */
using Ixrito;
using Ixrito.GPG;
using Ixrito.ResourceManagement;
using Ixrito.Persistence;

public class SmokeStore : ObjectStore<Smoke>
{
	protected override string ResourcePath
	{
		get {return "SmokeSettings/Smoke";}
	}

	protected override void Update()
	{
		base.Update();
	}

    public Smoke GetSmoke(string id)
    {
        bool found = false;
        Smoke _smoke = null;
    
        // Stops at the first smoke whose lock ID compares equal to id and otherwise returns null.
        for (int i = 0; !found && i < ObjectList.Count; i++)
        {
            if(ObjectList[i].Lock.ID.CompareTo(id) == 0)
            {
                _smoke =  ObjectList[i];
                found = true;
            }
        }
        return _smoke;
    }
}
