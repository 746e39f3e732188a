using System;

namespace TalreLin.AccountServices.Installers
{
	public class BackendScriptableInstaller
	{
		/// <summary>
		/// Bound in the app context; isDev makes the backend use its development settings.
		/// </summary>
		[Serializable]
		public class Settings
		{
			public bool isDev;
		}
	}
}
