/*
 * Chooses the play-scene component from LevelTypeUtility.levelType, adds ScPlayHelp or
 * ScPlayEditor2 to this GameObject through Zenject, calls its Awake immediately, then removes this
 * selector.
 */
using TalreLin.Algebra.Core.Levels;
using UnityEngine;
using Zenject;

namespace TalreLin.Algebra.Menus.Levels
{
	public class ScPlayableSelection : MonoBehaviour
	{
		[Inject] private IInstantiator instantiator;

		public void Awake()
		{
			switch (LevelTypeUtility.levelType)
			{
				case LevelTypeUtility.LevelType.Game:
					instantiator.InstantiateComponent<ScPlayHelp>(gameObject).Awake();
					break;
				case LevelTypeUtility.LevelType.Editor:
					instantiator.InstantiateComponent<ScPlayEditor2>(gameObject).Awake();
					break;
				case LevelTypeUtility.LevelType.GameNoHelp:
					instantiator.InstantiateComponent<ScPlayHelp>(gameObject).Awake();
					break;
			}

			Destroy(this);
		}
	}
}
