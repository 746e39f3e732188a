/*
 * An awaitable command with an optional cancellation token and an optional float progress
 * reporter; CommandScriptableObject implements it.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace TalreLin.Commands
{
	public interface ICommand
	{
		UniTask Execute(CancellationToken cancellationToken = default(CancellationToken), IProgress<float> progress = null);
	}
}
