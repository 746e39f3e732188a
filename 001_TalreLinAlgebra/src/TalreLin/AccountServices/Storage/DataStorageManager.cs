using System;
using System.Collections.Generic;
using System.Linq;
using VALROVIA.Persistence;

namespace TalreLin.AccountServices.Storage
{
	public interface IDataStorageManager
	{
		/// <summary>
		/// Raised for each store written by PersistChanges, with its id.
		/// </summary>
		event Action<string, IFullDataStorage> onDataModelPersisted;

		void SetEnabled(string id, bool enabled);
	}

	/// <summary>
	/// Knows the stores of the app (given at construction) and of the open profiles (added and
	/// removed while their context lives), and writes the changed ones on PersistChanges. A
	/// disabled store is kept in memory only.
	/// </summary>
	public class DataStorageManager : IDataStorageManager
	{
		[Serializable]
		public class Settings
		{
		}

		private readonly Dictionary<string, IFullDataStorage> storages = new Dictionary<string, IFullDataStorage>();
		private readonly HashSet<string> disabledIds = new HashSet<string>();

		public event Action<string, IFullDataStorage> onDataModelPersisted;

		public DataStorageManager(IFullDataStorage appStorage, Settings settings)
		{
			Add(appStorage);
		}

		public void Add(IFullDataStorage storage)
		{
			storages[storage.Id] = storage;
		}

		public void Remove(IFullDataStorage storage)
		{
			storages.Remove(storage.Id);
		}

		public void SetEnabled(string id, bool enabled)
		{
			if (enabled)
				disabledIds.Remove(id);
			else
				disabledIds.Add(id);
		}

		public void SetDirty(string id, bool dirty)
		{
			storages[id].IsDirty = dirty;
		}

		public void PersistChanges()
		{
			foreach (var storage in storages.Values.Where(storage => storage.IsDirty && !disabledIds.Contains(storage.Id)).ToList())
			{
				storage.Persist();
				onDataModelPersisted?.Invoke(storage.Id, storage);
			}
		}
	}
}
