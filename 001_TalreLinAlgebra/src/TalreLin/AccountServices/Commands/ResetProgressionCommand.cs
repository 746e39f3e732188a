using TalreLin.Commands;

namespace TalreLin.AccountServices.Commands
{
	/// <summary>
	/// Resets the progression of the profile being played; each game says how.
	/// </summary>
	public abstract class ResetProgressionCommand : CommandScriptableObject
	{
	}
}
