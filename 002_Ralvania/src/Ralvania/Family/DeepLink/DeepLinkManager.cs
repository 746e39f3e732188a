/*
 * Passes Unity deep-link URLs to registered listeners. The launch URL is sent when HandleLaunchUrl
 * is called, and later links arrive through Application.deepLinkActivated, which the constructor
 * subscribes to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ralvania.Family.DeepLink
{
	public class DeepLinkManager : IDisposable
	{
		List<IDeepLinkListener> deepLinkListeners;

		public DeepLinkManager()
		{
			deepLinkListeners = new List<IDeepLinkListener>();

			Application.deepLinkActivated += OnDeepLinkActivated;
		}

		public void HandleLaunchUrl()
		{
			var url = Application.absoluteURL;
			// An empty absoluteURL means the app did not start from a link, so no listener is
			// called.
			if (!string.IsNullOrEmpty(url))
			{
				deepLinkListeners.ForEach(x => x.OnLaunchWithDeepLink(url));
			}
		}

		void OnDeepLinkActivated(string url)
		{
			deepLinkListeners.ForEach(x => x.OnDeepLinkActivated(url));
		}

		public void AddListener(IDeepLinkListener listener)
		{
			deepLinkListeners.Add(listener);
		}

		public void Dispose()
		{
			// Listeners are owned here, so each one is disposed before the list is dropped.
			Application.deepLinkActivated -= OnDeepLinkActivated;

			foreach (var listener in deepLinkListeners)
			{
				listener.Dispose();
			}

			deepLinkListeners.Clear();
			deepLinkListeners = null;
		}
	}
}
