/*
 * Abstract MonoBehaviour base for legacy GUI elements, each implementing a point HitTest.
 */
using UnityEngine;

namespace TalreLin.LegacyGUIElements
{
	public abstract class GUIElement : MonoBehaviour
	{
		public abstract bool HitTest(Vector3 v);
	}
}
