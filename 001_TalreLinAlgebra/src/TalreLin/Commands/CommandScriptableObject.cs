using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace TalreLin.Commands
{
	/// <summary>
	/// A command kept as an asset, so it can be set in the inspector and run by whoever holds it.
	/// </summary>
	public abstract class CommandScriptableObject : ScriptableObject, ICommand
	{
		public abstract UniTask Execute(CancellationToken cancellationToken = default(CancellationToken), IProgress<float> progress = null);
	}
}
