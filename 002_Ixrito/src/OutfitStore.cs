/*
 * Object store of pilot outfits under "PilotOutfits/Outfit" that adds a lookup of an outfit by its
 * lock ID.
 */
using Ixrito;
using Ixrito.GPG;
using Ixrito.ResourceManagement;
using Ixrito.Persistence;


public class OutfitStore : ObjectStore<Outfit>
{
	protected override string ResourcePath
	{
		get {return "PilotOutfits/Outfit";}
	}

	protected override void Update()
	{
		base.Update();
	}

    public Outfit GetOutfit(string id)
    {
        bool found = false;
        Outfit _outfit = null;
    
        // The loop ends at the first outfit whose lock ID compares equal to id, so a miss leaves
        // the result null.
        for (int i = 0; !found && i < ObjectList.Count; i++)
        {
            if(ObjectList[i].Lock.ID.CompareTo(id) == 0)
            {
                _outfit =  ObjectList[i];
                found = true;
            }
        }
        return _outfit;
    }
}
