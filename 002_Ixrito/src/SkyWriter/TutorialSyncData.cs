/*
 * Persists a single tutorial step as one Int32 under an empty ID.
 */
using System.IO;

namespace SkyWriter
{
	public class TutorialSyncData : Ixrito.Persistence.IPersistentItem<TutorialSyncData>
	{
		public int Step;

		public string GetID()
		{
			return string.Empty;
		}

		public void Load(BinaryReader br) 
		{
			// Any read failure, such as a save that ends before this field, falls back to step 0.
			try
			{
				Step = br.ReadInt32();
			}
			catch
			{
				SetToDefault();
			}
		}

		public void Save(BinaryWriter bw) 
		{
			bw.Write(Step);
		}

		private void SetToDefault()
		{
			Step = 0;
		}

		public bool IsEqual(TutorialSyncData other)
		{
			bool sameData = true;
			if (other.Step != Step) 
			{
				sameData = false;
			}
			return sameData;
		}

		public void Replace (TutorialSyncData other)
		{
			Step = other.Step;
		}
	}
}
