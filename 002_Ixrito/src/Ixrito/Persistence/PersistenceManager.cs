using System;
using System.IO;
using UnityEngine;

namespace Ixrito.Persistence
{
	/// <summary>
	/// Holds the player's save data and reads and writes it under the persistent data path.
	/// Changes are marked dirty and written by SaveIfDirty.
	/// </summary>
	public static class PersistenceManager<T> where T : SyncDataBase, new()
	{
		private const string NO_ACCOUNT = "none";

		public static T Data;
		public static bool RunForTheFirstTime;
		public static Action<int> OnBlocksChanged;		// new blocks amount
		private static bool _dirty;

		private static string FilePath (T data)
		{
			return Path.Combine (Application.persistentDataPath, data.FileName);
		}

		/// <summary>
		/// With no save file, defaults are written and RunForTheFirstTime is set. A file that cannot
		/// be read throws and leaves Data as it was.
		/// </summary>
		public static void Load ()
		{
			T data = new T ();
			RunForTheFirstTime = !File.Exists (FilePath (data));
			if (RunForTheFirstTime)
			{
				data.SetToDefault (NO_ACCOUNT);
				Data = data;
				Save ();
			}
			else
			{
				using (BinaryReader br = new BinaryReader (File.OpenRead (FilePath (data))))
				{
					data.Load (br);
				}
				Data = data;
				_dirty = false;
			}
		}

		public static void Save ()
		{
			Save (true);
		}

		/// <summary>
		/// tag stamps the save tag with the time of this save; a save that only stores what a sync
		/// brought in keeps the tag it came with.
		/// </summary>
		public static void Save (bool tag)
		{
			if (tag)
			{
				Data.TagSave ();
			}
			using (BinaryWriter bw = new BinaryWriter (File.Create (FilePath (Data))))
			{
				Data.Save (bw);
			}
			_dirty = false;
		}

		public static void SaveIfDirty (bool tag)
		{
			if (_dirty)
			{
				Save (tag);
			}
		}

		public static void SetDirty ()
		{
			_dirty = true;
		}

		public static void AddBlocks (int amount)
		{
			Data.Blocks += amount;
			_dirty = true;
			if (OnBlocksChanged != null)
			{
				OnBlocksChanged (Data.Blocks);
			}
		}

		public static bool ItemIsLocked (ItemLock itemLock)
		{
			return !itemLock.UnlockedByDefault && Data.Items.IsItemLocked (itemLock.ID);
		}

		public static void UnlockItem (string id, bool setDirty)
		{
			Data.Items.UnLock (id);
			if (setDirty)
			{
				_dirty = true;
			}
		}

		/// <summary>
		/// Unlocks and pays the price only when the blocks cover it; otherwise changes nothing.
		/// </summary>
		public static bool UnlockItemWithBlocks (ItemLock itemLock)
		{
			bool bought = Data.Blocks >= itemLock.BlockPrice;
			if (bought)
			{
				UnlockItem (itemLock.ID, true);
				AddBlocks (-itemLock.BlockPrice);
			}
			return bought;
		}
	}
}
