/*
 * Keyed by pilot name, it is written as the pilot and then the outfit as two strings, and Load
 * reads them back in that order.
 */
using System.IO;

namespace Ixrito.Persistence
{
	/// <summary>
	/// The outfit chosen for one pilot.
	/// </summary>
	public class PilotGetup : IPersistentItem<PilotGetup>
	{
		private string _pilot = string.Empty;
		public string Outfit = string.Empty;

		/// <summary>
		/// PersistentItemCollection.Load builds each item empty with this and fills it from the
		/// stream.
		/// </summary>
		public PilotGetup ()
		{
		}

		public PilotGetup (string pilot, string outfit)
		{
			_pilot = pilot;
			Outfit = outfit;
		}

		public string GetID ()
		{
			return _pilot;
		}

		public void Load (BinaryReader br)
		{
			_pilot = br.ReadString ();
			Outfit = br.ReadString ();
		}

		public void Save (BinaryWriter bw)
		{
			bw.Write (_pilot);
			bw.Write (Outfit);
		}

		public bool IsEqual (PilotGetup other)
		{
			return _pilot == other._pilot && Outfit == other.Outfit;
		}

		public void Replace (PilotGetup other)
		{
			_pilot = other._pilot;
			Outfit = other.Outfit;
		}
	}
}
