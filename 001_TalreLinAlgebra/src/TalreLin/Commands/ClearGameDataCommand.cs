/*
 * Deletes every key stored through PreviewLabs.PlayerPrefs and saves the now-empty store,
 * finishing synchronously without using the token or progress.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace TalreLin.Commands
{
	public class ClearGameDataCommand : ICommand
	{
		public UniTask Execute(CancellationToken cancellationToken = default(CancellationToken), IProgress<float> progress = null)
		{
			PreviewLabs.PlayerPrefs.DeleteAll();
			PreviewLabs.PlayerPrefs.Save();

			return UniTask.CompletedTask;
		}
	}
}
