/*
 * Asset-menu wrapper that runs a ClearGameDataCommand through CommandScriptableObject. The inner
 * command is created on the first Execute and reused after that, and the token and progress are
 * passed straight through.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace TalreLin.Commands
{
	[CreateAssetMenu(menuName = "Ralvania/Commands/ClearGameData", fileName = "ClearGameDataCommand")]
	public class ClearGameDataCommandScriptableObject : CommandScriptableObject
	{
		ClearGameDataCommand command;

		public override UniTask Execute(CancellationToken cancellationToken = default(CancellationToken), IProgress<float> progress = null)
		{
			if (command == null)
			{
				command = new ClearGameDataCommand();
			}
			return command.Execute(cancellationToken, progress);
		}
	}
}
