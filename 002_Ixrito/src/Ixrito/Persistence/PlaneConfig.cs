/*
 * Written as PlaneID and then SkinID, and Load reads them back in that order.
 */
using System.IO;

namespace Ixrito.Persistence
{
	/// <summary>
	/// The paint job chosen for one plane.
	/// </summary>
	public class PlaneConfig : IPersistentItem<PlaneConfig>
	{
		/// <summary>
		/// PlaneID is also the collection key, so a second config for the same plane replaces the
		/// first through SetItem.
		/// </summary>
		public string PlaneID = string.Empty;
		public string SkinID = string.Empty;

		/// <summary>
		/// PersistentItemCollection.Load builds each item empty with this before reading it.
		/// </summary>
		public PlaneConfig ()
		{
		}

		public PlaneConfig (string planeID, string skinID)
		{
			PlaneID = planeID;
			SkinID = skinID;
		}

		public string GetID ()
		{
			return PlaneID;
		}

		public void Load (BinaryReader br)
		{
			PlaneID = br.ReadString ();
			SkinID = br.ReadString ();
		}

		public void Save (BinaryWriter bw)
		{
			bw.Write (PlaneID);
			bw.Write (SkinID);
		}

		public bool IsEqual (PlaneConfig other)
		{
			return PlaneID == other.PlaneID && SkinID == other.SkinID;
		}

		public void Replace (PlaneConfig other)
		{
			PlaneID = other.PlaneID;
			SkinID = other.SkinID;
		}
	}
}
