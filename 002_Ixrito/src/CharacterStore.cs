/*
 * Object store of pilots, with the resource path "Pilots/Pilot" and a lookup of a pilot by its
 * lock ID.
 */
using Ixrito;
using Ixrito.GPG;
using Ixrito.ResourceManagement;
using Ixrito.Persistence;


public class CharacterStore : ObjectStore<Pilot>
{
	protected override string ResourcePath
	{
		get {return "Pilots/Pilot";}
	}

	protected override void Update()
	{
		base.Update();
	}

    public Pilot GetPilot(string id)
    {
        bool found = false;
        Pilot _pilot = null;

        // Stops at the first pilot whose lock ID compares equal to id and returns null when none
        // does.
        for (int i = 0; !found && i < ObjectList.Count; i++)
        {
            if(ObjectList[i].Lock.ID.CompareTo(id) == 0)
            {
                _pilot =  ObjectList[i];
                found = true;
            }
        }
        return _pilot;
    }
}
