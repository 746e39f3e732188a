/*
 * Shows one text and removes it once LevelFunc.FindXOneSide returns null for the left side of the
 * equation line.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Levels;
using UnityEngine;
using TalreLin.Algebra.Core.Equations;

namespace TalreLin.Algebra.Core.Tutorials
{
  public class MthTutoTooManyBoxes : MthTutoTextArrow
  {

    bool m_ActionDone = false;

    public MthTutoTooManyBoxes()
    {
    }

    public override void StartAction()
    {
      m_ActionDone = false;

      AddText("MthTutoTooManyBoxes", new Vector2(400, 250), -6, FontManager.Type.Tuto, 3);

      base.StartAction();
    }

    bool IsBoxOnLeftSide()
    {
      CardGroupAdd LeftSide = LevelController.instance.GetEqtLine().m_LeftSide;

      return LevelFunc.FindXOneSide(LeftSide) != null;
    }

    public override bool DoAction()
    {
      if (m_ActionDone == true)
        return true;

      // Checked each step; after clearing, m_ActionDone skips the check while DoAction keeps
      // returning true.
      if (!IsBoxOnLeftSide())
      {
        Clear();
        m_ActionDone = true;
      }

      return true;
    }
  }
}
