using System;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.AccountServices.Storage
{
	/// <summary>
	/// Hands a context's store to the app-wide manager for as long as the context lives.
	/// </summary>
	public class DataStorageManagerAdderAndRemover : IInitializable, IDisposable
	{
		private readonly IFullDataStorage storage;
		private readonly DataStorageManager dataStorageManager;

		public DataStorageManagerAdderAndRemover(IFullDataStorage storage, DataStorageManager dataStorageManager)
		{
			this.storage = storage;
			this.dataStorageManager = dataStorageManager;
		}

		public void Initialize()
		{
			dataStorageManager.Add(storage);
		}

		public void Dispose()
		{
			dataStorageManager.Remove(storage);
		}
	}
}
