using UnityEngine;

namespace TalreLin.Views.Spinners
{
	/// <summary>
	/// A loading indicator. Nothing here shows it; Menu.cs names its namespace.
	/// </summary>
	public class SpinnerView : MonoBehaviour
	{
	}
}
