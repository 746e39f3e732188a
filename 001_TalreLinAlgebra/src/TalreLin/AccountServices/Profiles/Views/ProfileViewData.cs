using UnityEngine;

namespace TalreLin.AccountServices.Profiles.Views
{
	/// <summary>
	/// What menus show of the profile being played; avatar stays null when the profile has none.
	/// </summary>
	public class ProfileViewData
	{
		public Sprite avatar;
	}
}
