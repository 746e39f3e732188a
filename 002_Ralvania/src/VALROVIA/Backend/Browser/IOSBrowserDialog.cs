/*
 * Browser dialog whose members all do nothing when called.
 */
using UnityEngine;

namespace VALROVIA.Backend.Browser
{
	public class IOSBrowserDialog : IBrowserDialog
	{
		public void OpenURL(string url)
		{
		}

		public void Dismiss()
		{
		}

		public void ClearBrowsingData()
		{
		}
	}
}
