/*
 * Object store of paint jobs loaded under "PaintJobs/PlanePaint", with a lookup that returns the
 * paint job matching a lock ID.
 */
using UnityEngine;

using Ixrito;
using Ixrito.GPG;
using Ixrito.ResourceManagement;
using Ixrito.Persistence;


public class PaintStore : ObjectStore<PaintJob>
{
	protected override string ResourcePath
	{
		get {return "PaintJobs/PlanePaint";}
	}

	protected override void Update()
	{
		base.Update();
	}

    public PaintJob GetPaintJob(string id)
    {
        bool found = false;
        PaintJob _job = null;

        // Returns the first paint job with a matching lock ID, or null when none matches.
        for (int i = 0; !found && i < ObjectList.Count; i++)
        {
            if(ObjectList[i].Lock.ID.CompareTo(id) == 0)
            {
                _job = ObjectList[i];
                found = true;
            }
        }
        return _job;
    }
}
