using System;
using System.IO;

namespace Ixrito.Persistence
{
	/// <summary>
	/// Base of a save file: version, blocks, unlocked items and the save tag (the account it was
	/// made for and when it was last saved with a tag). Derived classes write after these fields.
	/// </summary>
	public abstract class SyncDataBase
	{
		public int Blocks;
		public ItemBank Items = new ItemBank ();
		public int Version;
		private string _googleID = string.Empty;
		private long _saveTime;

		public abstract string FileName { get; }
		public abstract int SaveVersion { get; }
		public abstract int DefaultBlocksAmount { get; }

		public virtual void Save (BinaryWriter bw)
		{
			bw.Write (SaveVersion);
			bw.Write (_googleID);
			bw.Write (_saveTime);
			bw.Write (Blocks);
			Items.Save (bw);
		}

		/// <summary>
		/// A file from a newer save version may lay out even these fields differently, so only its
		/// version is read; the derived class checks Version.
		/// </summary>
		public virtual void Load (BinaryReader br)
		{
			Version = br.ReadInt32 ();
			if (Version <= SaveVersion)
			{
				_googleID = br.ReadString ();
				_saveTime = br.ReadInt64 ();
				Blocks = br.ReadInt32 ();
				Items.Load (br);
			}
		}

		public virtual void SetToDefault (string googleID)
		{
			Version = SaveVersion;
			_googleID = googleID;
			_saveTime = 0;
			Blocks = DefaultBlocksAmount;
			Items = new ItemBank ();
		}

		public virtual void Replace (SyncDataBase data)
		{
			Version = data.Version;
			_googleID = data._googleID;
			_saveTime = data._saveTime;
			Blocks = data.Blocks;
			Items.Replace (data.Items);
		}

		public abstract void Merge (SyncDataBase newData);

		/// <summary>
		/// Null is never equal. excludeSaveTag compares the content only, not whose or when.
		/// </summary>
		public bool IsEqual (SyncDataBase other, bool excludeSaveTag)
		{
			return other != null && Blocks == other.Blocks && Items.IsEqual (other.Items) &&
				(excludeSaveTag || (_googleID == other._googleID && _saveTime == other._saveTime));
		}

		internal string GoogleID { get { return _googleID; } set { _googleID = value; } }
		internal long SaveTime { get { return _saveTime; } }

		internal void TagSave ()
		{
			_saveTime = DateTime.UtcNow.Ticks;
		}
	}
}
