/*
 * Shows one text and two arrows and removes them once the left side of the equation line holds
 * fewer than two groups.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Levels;
using UnityEngine;

namespace TalreLin.Algebra.Core.Tutorials
{
  public class MthTutoNAaddNAToNA : MthTutoTextArrow
  {
    bool m_ActionDone = false;

    public override void StartAction()
    {
      m_ActionDone = false;

      AddText("MthTutoNAaddNAToNA", new Vector2(430, 290), -6, FontManager.Type.Tuto, 3);
      AddArrow(new Vector2(325, 320), "Images/Fx/Arrows/fl04S0");
      AddArrow(new Vector2(435, 428), "Images/Fx/Arrows/fl04S0");

      base.StartAction();

    }



    public override bool DoAction()
    {
      if (m_ActionDone == true)
        return true;

      // Checked each step until met; Clear then empties the display, and m_ActionDone stops
      // further checks while DoAction keeps returning true.
      if (LevelController.instance.GetEqtLine().m_LeftSide.m_LEqtGroupElt.Count < 2)
      {
        Clear();
        m_ActionDone = true;
      }

      return true;
    }
  }
}
