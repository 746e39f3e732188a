using UnityEngine;

namespace TalreLin.AccountServices.ModeComponents
{
	/// <summary>
	/// Keeps its game object active only in the mode the subclass accepts; the mode is read once the
	/// object starts, after injection.
	/// </summary>
	public abstract class ModeComponent : MonoBehaviour
	{
		protected abstract bool ShouldBeActive();

		protected virtual void Start()
		{
			gameObject.SetActive(ShouldBeActive());
		}
	}
}
