using System;
using UniRx;
using UnityEngine;

namespace TalreLin.Views.Spinners
{
	/// <summary>
	/// A loading indicator: its game object is active while at least one caller holds it shown.
	/// </summary>
	public class SpinnerView : MonoBehaviour
	{
		private int shownCount;

		public IDisposable Show()
		{
			shownCount++;
			gameObject.SetActive(true);
			return Disposable.Create(() => gameObject.SetActive(--shownCount > 0));
		}
	}
}
