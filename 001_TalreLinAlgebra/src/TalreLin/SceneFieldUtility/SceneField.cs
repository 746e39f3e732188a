using System;
using UnityEngine;

namespace TalreLin.SceneFieldUtility
{
	/// <summary>
	/// A scene chosen in the inspector, kept by name; it converts to that name where a scene name
	/// is expected.
	/// </summary>
	[Serializable]
	public class SceneField
	{
		[SerializeField]
		private string sceneName;

		public string SceneName
		{
			get { return sceneName; }
		}

		public static implicit operator string(SceneField sceneField)
		{
			return sceneField.SceneName;
		}
	}
}
