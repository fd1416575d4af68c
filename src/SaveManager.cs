/*
 * Keeps the save data in memory and writes it to disk. SaveData holds global data plus exactly
 * three game slots. Game is a deep copy of the selected slot and reaches data only when Save
 * copies it back. The singleton is a PcSaveManager; it loads the file with BinaryFormatter through
 * ES2 and rebuilds fresh data when loading fails. When AchievementManager reports it is
 * initialised, the file goes into a folder named after the Steam user ID.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Linq;

namespace Alvimex
{
	[Serializable]
	public class SaveData
	{
		public GlobalData global;
		public GameData[] games;

		public SaveData() { }

		public void Validate()
		{
			if (global == null)
			{
				global = new GlobalData();
			}

			global.Validate();

			// Any slot count other than three replaces all slots with new ones.
			if (games == null || games.Length != 3)
			{
				games = new GameData[3];
				for (int i = 0; i < games.Length; i++)
				{
					games[i] = new GameData();
				}
			}

			foreach (GameData g in games)
			{
				g.Validate();
			}
		}
	}

	public class SaveManager
	{
		/// <summary>
		/// The base constructor calls the virtual LoadOrInit, so the PcSaveManager override loads
		/// the file while this singleton is created.
		/// </summary>
		public static SaveManager Inst { get; } = new PcSaveManager();

		public SaveData data;
		public GameData Game { get; private set; }
		public GlobalData Global
		{
			get
			{
				return data.global;
			}
		}
		private int saveIndex;

		protected SaveManager()
		{
			LoadOrInit();
		}

		protected void MakeSaveData()
		{
			data = new SaveData();
			data.Validate();
			SetSaveIndex(0);
		}

		public void SetSaveIndex(int index)
		{
			saveIndex = index;
			// Changes to Game stay out of data until Save copies it back into this slot.
			Game = data.games[index].DeepCopy();
		}

		public void DeleteSave(int index)
		{
			data.games[index] = new GameData();
			data.games[index].Validate();
			Save(data);
		}

		public void SaveGlobal()
		{
			// data is written as it is, so changes to Game that have not been copied back are not
			// included.
			Save(data);
		}

		public void Save()
		{
			data.games[saveIndex] = Game.DeepCopy();
			Save(data);
		}

		public virtual void OnExitApplication()
		{
		}

		protected virtual void Save(object obj)
		{

		}

		protected virtual void LoadOrInit()
		{

		}

		protected virtual object Load()
		{
			return null;
		}
	}

	public class PcSaveManager : SaveManager
	{
		public string SavePath
		{
			get
			{
				string path = "data.save";

				// Steamが初期化されていなければデフォルト保存、初期化されていればSteamIDのフォルダに保存
				if (AchievementManager.Inst.IsInited())
				{
					path = Path.Combine(Steamworks.SteamUser.GetSteamID().ToString(), path);
				}
				return path;
			}
		}

		protected override void Save(object obj)
		{
			BinaryFormatter bf = new BinaryFormatter();
			MemoryStream ms = new MemoryStream();
			bf.Serialize(ms, obj);
			ms.Position = 0; // ストリームの読み込み位置を初期位置に
			ES2.Save(ms.ToArray(), SavePath);
			ms.Close();
		}

		protected override void LoadOrInit()
		{
			// ファイル読み込み失敗したら初期化する（壊れていたり最新でなかった場合）
			try
			{
				var obj = Load();
				if (obj == null)
				{
					MakeSaveData();
				}
				else
				{
					data = (SaveData)obj;
					// Loaded data is validated before slot 0 is selected.
					data.Validate();
					SetSaveIndex(0);
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());

				// ファイルが壊れていたら消す
				if (ES2.Exists(SavePath))
				{
					// The unreadable file is deleted so the next start does not fail on it again.
					ES2.Delete(SavePath);
				}
				MakeSaveData();
			}
		}

		protected override object Load()
		{
			object obj = null;
			if (ES2.Exists(SavePath))
			{
				MemoryStream ms = new MemoryStream(ES2.LoadArray<byte>(SavePath));
				BinaryFormatter bf = new BinaryFormatter();
				obj = bf.Deserialize(ms);
				ms.Close();
			}
			return obj;
		}
	}

	public class SwitchSaveManager : SaveManager
	{
	}
}
