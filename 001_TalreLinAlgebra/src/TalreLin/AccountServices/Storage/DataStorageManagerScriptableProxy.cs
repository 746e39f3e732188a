using System;
using UnityEngine;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.AccountServices.Storage
{
	/// <summary>
	/// An asset that stands for the app's DataStorageManager where only assets can be referenced;
	/// it works once the app context has injected it.
	/// </summary>
	[CreateAssetMenu(menuName = "TalreLin/AccountServices/DataStorageManagerScriptableProxy", fileName = "DataStorageManagerScriptableProxy")]
	public class DataStorageManagerScriptableProxy : ScriptableObject, IDataStorageManager
	{
		[Inject] private DataStorageManager dataStorageManager;

		public event Action<string, IFullDataStorage> onDataModelPersisted
		{
			add { dataStorageManager.onDataModelPersisted += value; }
			remove { dataStorageManager.onDataModelPersisted -= value; }
		}

		public void SetEnabled(string id, bool enabled)
		{
			dataStorageManager.SetEnabled(id, enabled);
		}
	}
}
