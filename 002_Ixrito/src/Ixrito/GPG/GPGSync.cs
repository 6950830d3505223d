using System;
using System.IO;
using UnityEngine;
using GooglePlayGames;
using Ixrito.Persistence;

namespace Ixrito.GPG
{
	/// <summary>
	/// Syncs the save with the signed-in player's saved game. The later saved one wins, but a save
	/// not yet made for this player never overwrites the player's cloud save. A cloud save from a
	/// newer build is left alone on both sides. OnSyncDone tells the caller to reset (the cloud save
	/// was put in place), to save (the data changed) and whether the cloud save is from a newer build.
	/// </summary>
	public class GPGSync<T> : MonoBehaviour where T : SyncDataBase, new()
	{
		private enum STATE
		{
			IDLE,
			READING,
			WRITING
		}

		public static T LastSyncedData;

		public Action<bool, bool, bool> OnSyncDone;

		private STATE _state;
		private T _data;
		private bool _go;
		private bool _readDone;
		private bool _readOk;
		private byte[] _cloudBytes;
		private bool _writeDone;
		private bool _writeOk;
		private bool _save;

		public void Sync(T data)
		{
			_data = data;
			_go = true;
		}

		private void Update()
		{
			switch (_state)
			{
				case STATE.IDLE:
					if (_go)
					{
						_go = false;
						_readDone = false;
						PlayGamesPlatform.ReadSavedGame(_data.FileName, OnRead);
						_state = STATE.READING;
					}
					break;
				case STATE.READING:
					if (_readDone)
					{
						_readDone = false;
						T cloud = _readOk ? ReadCloud() : null;
						if (!_readOk)
						{
							Done(false, false, false);
						}
						else if (cloud == null)
						{
							// No cloud save yet: the local one becomes this player's and goes up.
							_data.GoogleID = PlayGamesPlatform.LocalPlayerId;
							Write(true);
						}
						else if (cloud.Version > cloud.SaveVersion)
						{
							Done(false, false, true);
						}
						else if (_data.GoogleID != PlayGamesPlatform.LocalPlayerId || cloud.SaveTime > _data.SaveTime)
						{
							_data.Replace(cloud);
							SetLastSynced(cloud);
							Done(true, true, false);
						}
						else if (_data.SaveTime > cloud.SaveTime)
						{
							Write(false);
						}
						else
						{
							SetLastSynced(cloud);
							Done(false, false, false);
						}
					}
					break;
				case STATE.WRITING:
					if (_writeDone)
					{
						_writeDone = false;
						if (_writeOk)
						{
							SetLastSynced(_data);
						}
						Done(false, _save, false);
					}
					break;
			}
		}

		/// <summary>
		/// A cloud save that cannot be read counts as none, so the local one replaces it.
		/// </summary>
		private T ReadCloud()
		{
			T cloud = null;
			if (_cloudBytes != null)
			{
				try
				{
					cloud = new T();
					cloud.Load(new BinaryReader(new MemoryStream(_cloudBytes)));
				}
				catch (Exception e)
				{
					Debug.Log("Cloud save unreadable: " + e.Message);
					cloud = null;
				}
			}
			return cloud;
		}

		private void Write(bool save)
		{
			_save = save;
			_writeDone = false;
			MemoryStream stream = new MemoryStream();
			_data.Save(new BinaryWriter(stream));
			PlayGamesPlatform.WriteSavedGame(_data.FileName, stream.ToArray(), OnWrite);
			_state = STATE.WRITING;
		}

		private void SetLastSynced(T data)
		{
			LastSyncedData = new T();
			LastSyncedData.Replace(data);
		}

		private void Done(bool reset, bool save, bool cloudSaveIsFromNewerBuild)
		{
			_state = STATE.IDLE;
			if (OnSyncDone != null)
			{
				OnSyncDone(reset, save, cloudSaveIsFromNewerBuild);
			}
		}

		private void OnRead(bool success, byte[] data)
		{
			_readOk = success;
			_cloudBytes = data;
			_readDone = true;
		}

		private void OnWrite(bool success)
		{
			_writeOk = success;
			_writeDone = true;
		}
	}
}
