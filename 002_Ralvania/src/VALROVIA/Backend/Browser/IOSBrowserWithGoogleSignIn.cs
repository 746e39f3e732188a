/*
 * Implements the sign-in browser members with empty bodies, so opening, dismissing, clearing and
 * sign-in notifications have no effect.
 */
using UnityEngine;

namespace VALROVIA.Backend.Browser
{
	public class IOSBrowserWithGoogleSignIn : IBrowserWithGoogleSignIn
	{
		public void OpenURL(string url, bool autoClose, bool fullscreen)
		{

		}

		public void Dismiss()
		{

		}

		public void ClearBrowsingData()
		{

		}

		public void NotifyGoogleAuthToken(string token, string email)
		{

		}

		public void NotifyGoogleAuthError(string authError)
		{

		}
	}

}
