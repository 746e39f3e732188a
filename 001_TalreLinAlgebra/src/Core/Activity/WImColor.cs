namespace TalreLin.Algebra.Core.Activity
{
	/// <summary>
	/// A W x H image of colours; nothing here reads its size or pixels, so none are kept.
	/// </summary>
	public class WImColor
	{
		public WImColor(int _Width, int _Height)
		{
		}
	}
}
