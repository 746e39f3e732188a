/*
 * Queues one text and one arrow in the constructor; the inherited StartAction builds and shows
 * them.
 */
using TalreLin.Algebra.App;
using UnityEngine;

namespace TalreLin.Algebra.Core.Tutorials
{
  public class MthTutoOnlyBox : MthTutoTextArrow
  {
    public MthTutoOnlyBox()
    {
      AddText("MthTutoOnlyBox", new Vector2(386, 84), -6, FontManager.Type.Tuto, 3);
      AddArrow(new Vector2(686, 224), "Images/Fx/Arrows/fl03");
    }
  }
}
