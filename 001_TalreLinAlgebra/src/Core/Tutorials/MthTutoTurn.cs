/*
 * Shows one text and an arrow and removes them after the first deck card has changed its recto
 * state three times.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Levels;
using UnityEngine;

namespace TalreLin.Algebra.Core.Tutorials
{
  public class MthTutoTurn : MthTutoTextArrow
  {

    bool m_ActionDone = false;
    bool m_DeckCardLastIsRecto;
    int m_CountDeckCardNbTurns;

    public MthTutoTurn()
    {
    }
    public override void StartAction()
    {
      m_ActionDone = false;

      AddText("MthTutoTurn", new Vector2(80, 560), -6, FontManager.Type.Tuto, 3);
      AddArrow(new Vector2(412, 650), "Images/Fx/Arrows/fl04");

      // Baseline read before base.StartAction; the deck must hold a card at index 0.
      m_DeckCardLastIsRecto = IsCardOnDeckRecto();
      m_CountDeckCardNbTurns = 0;

      base.StartAction();
    }

    bool IsCardOnDeckRecto()
    {
      return LevelController.instance.m_CardGroupDeck.Get(0).m_IsRecto;
    }

    public override bool DoAction()
    {
      if (m_ActionDone == true)
        return true;

      bool deckCardIsRecto = IsCardOnDeckRecto();
      // Sampled once per step, so two flips between steps cancel out: recto, verso, recto, verso
      // observed in turn counts 3 and clears the hint.
      if (deckCardIsRecto != m_DeckCardLastIsRecto)
      {
        m_CountDeckCardNbTurns++;
        m_DeckCardLastIsRecto = deckCardIsRecto;
      }

      if (m_CountDeckCardNbTurns >= 3)
      {
        Clear();
        m_ActionDone = true;

      }

      return true;
    }
  }
}
