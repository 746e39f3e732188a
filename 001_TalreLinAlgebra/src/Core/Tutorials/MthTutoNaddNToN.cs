/*
 * Shows one text and two arrows and removes them once the left side of the equation line has fewer
 * groups than when the tutorial started.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Levels;
using UnityEngine;

namespace TalreLin.Algebra.Core.Tutorials
{

  public class MthTutoNaddNToN : MthTutoTextArrow
  {

    bool m_ActionDone = false;
    int m_NbCardAtStart;

    public override void StartAction()
    {
      m_ActionDone = false;


      AddText("MthTutoNaddNToN", new Vector2(560, 300), -6, FontManager.Type.Tuto, 3);
      AddArrow(new Vector2(450, 250), "Images/Fx/Arrows/fl04N0");
      AddArrow(new Vector2(490, 370), "Images/Fx/Arrows/fl04S0");

      base.StartAction();

      // Counted after base.StartAction; with 3 groups at start, the hint clears as soon as 2 or
      // fewer remain.
      m_NbCardAtStart = LevelController.instance.GetEqtLine().m_LeftSide.m_LEqtGroupElt.Count;
    }



    public override bool DoAction()
    {
      if (m_ActionDone == true)
        return true;

      if (LevelController.instance.GetEqtLine().m_LeftSide.m_LEqtGroupElt.Count < m_NbCardAtStart)
      {
        Clear();
        m_ActionDone = true;

      }

      return true;
    }
  }
}
