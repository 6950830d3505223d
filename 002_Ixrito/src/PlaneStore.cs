using Ixrito;
using Ixrito.GPG;
using Ixrito.ResourceManagement;
using Ixrito.Persistence;


public class PlaneStore : ObjectStore<Plane>
{
    protected override string ResourcePath
	{
		get {return "Planes/Plane";}
	}

	protected override void Update()
	{
		base.Update();
	}



/// <summary>
/// Several planes can share an ID; the plane counts as unlocked if any of them is unlocked. An
/// unknown ID reports locked.
/// </summary>
public bool IsLocked(string planeID)
{
	//Check all the planes with same ID
	//If there is one unlocked we have to be sure that the hangar interface show it as unlocked
	bool locked = true;
	
	int len = ObjectList.Count;
	for(int i = 0; i< len;i++){
		if(ObjectList[i].Lock.ID.Equals(planeID)){
		if(!PersistenceManager<SyncData>.ItemIsLocked(ObjectList[i].Lock)){
			locked = false;
		}
		}
	}
	
	return locked;
}



}
