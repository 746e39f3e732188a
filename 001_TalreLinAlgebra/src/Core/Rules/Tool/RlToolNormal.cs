/*
 * Default tool that holds most board rules. The constructor creates them and adds each to the
 * gestures it answers, and some are shared across lists: the zero-kill rule sits under double
 * click, click and drag. Starting the tool shows the deck instead of hiding it. While waiting it
 * updates the add, divide and multiply deck rules. Each update removes the rule manager's
 * card-drag callback while the factorize rule shows a slot, and puts it back afterwards.
 */
using UnityEngine;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Levels;

namespace TalreLin.Algebra.Core.Rules.Tool
{
	public class RlToolNormal : RlToolBase
	{
		public RlRuleDeckToAdd	  m_RuleDeckToAdd;
		public RlRuleKill0	  m_RuleKill0;
		public RlRuleKill1	  m_RuleKill1;
		public RlRuleDeckToHole   m_RuleDeckToHole;
		public RlRuleDeckToDiv m_RuleDeckToDiv;
		public RlRuleDeckToMult   m_RuleDeckToMult;
		public RlRuleDeckToBubble   m_RuleDeckToBubble;
		public RlRuleTurnInDeck   m_RuleTurnInDeck;
		public RlRuleCardDestruction   m_RuleCardDestruction;
		public RlRuleCreateAOnA   m_RuleCreateAOnA;
		public RlRuleSplitN	  m_RuleSplitN;
		public RlRuleDenoToCardHole	  m_RuleDenoToHole;
		public RlRuleChangeSide	  m_RuleChangeSide;
		public RlRuleNAddN	  m_RuleNAddN;
		public RlRuleNXAddNX	  m_RuleNXAddNX;
		public RlRuleFactorize3	  m_RuleFacto;
		public RlRuleAppears1 m_RuleAppears1;
		public RlRuleMoveInMult m_RuleMoveInMult;
		public RlRuleMoveInAdd m_RuleMoveInAdd;

		public RlToolNormal ()
		{
			m_TexOn  = (Texture2D) Resources.Load("Images/Fx/Tools/ToolNormalOn");
			m_TexOff  = (Texture2D) Resources.Load("Images/Fx/Tools/ToolNormalOff");
			m_RuleKill0 = new RlRuleKill0 ();
			m_RuleKill1 = new RlRuleKill1 ();
			m_RuleKill1.m_AcceptSwipe = true;
			m_RuleDeckToHole = new RlRuleDeckToHole ();
			m_RuleDeckToAdd = new RlRuleDeckToAdd ();
			m_RuleDeckToDiv = new RlRuleDeckToDiv ();
			m_RuleDeckToMult = new RlRuleDeckToMult ();
			m_RuleDeckToBubble = new RlRuleDeckToBubble ();
			m_RuleTurnInDeck = new RlRuleTurnInDeck ();
			m_RuleCardDestruction = new RlRuleCardDestruction ();
			m_RuleChangeSide = new RlRuleChangeSide();
			m_RuleCreateAOnA = new RlRuleCreateAOnA();
			m_RuleSplitN = new RlRuleSplitN();
			m_RuleDenoToHole = new RlRuleDenoToCardHole();
			m_RuleNXAddNX = new RlRuleNXAddNX();
			m_RuleFacto = new RlRuleFactorize3();
			m_RuleNAddN = new RlRuleNAddN ();
			m_RuleAppears1 = new RlRuleAppears1 ();
			m_RuleMoveInMult = new RlRuleMoveInMult ();
			m_RuleMoveInAdd = new RlRuleMoveInAdd ();
			// Rules created inline here have no field, so other code can reach them only through
			// the gesture lists.
			m_LRuleDoubleClic.Add (new RlRuleKillBubble ());
			m_LRuleDoubleClic.Add (m_RuleKill0);
			m_LRuleDoubleClic.Add (new RlRuleAntiCreateCard());
			m_LRuleDoubleClic.Add (m_RuleSplitN);
			m_LRuleDoubleClic.Add (new RlRuleTurnInMult());
			m_LRuleDoubleClic.Add (new RlRuleTurnOnlyCard());
			m_LRuleDoubleClic.Add (m_RuleTurnInDeck);
			m_LRuleClic.Add(m_RuleKill0);
			m_LRuleClic.Add(m_RuleKill1);
			m_LRuleClic.Add(m_RuleCardDestruction);
			m_LRuleClic.Add(m_RuleCreateAOnA);
			m_LRuleClic.Add(m_RuleTurnInDeck);
			m_LRuleDrag.Add(m_RuleKill0);
			m_LRuleDrag.Add(m_RuleTurnInDeck);
			m_LRuleDrag.Add (m_RuleDeckToAdd);
			m_LRuleDrag.Add (m_RuleKill1);
			m_LRuleDrag.Add (m_RuleDeckToDiv);
			m_LRuleDrag.Add (m_RuleDeckToMult);
			m_LRuleDrag.Add (m_RuleDeckToBubble);
			m_LRuleDrag.Add (m_RuleAppears1);
			m_LRuleDrag.Add (m_RuleChangeSide);
			m_LRuleDrag.Add (new RlRuleXMinusX ());
			m_LRuleDrag.Add (new RlRuleXDivX ());
			m_LRuleDrag.Add (new RlRuleNMultN ());
			m_LRuleDrag.Add (m_RuleNAddN);
			m_LRuleDrag.Add (m_RuleNXAddNX);
			m_LRuleDrag.Add (m_RuleCreateAOnA);
			m_LRuleDrag.Add (m_RuleMoveInMult);
			m_LRuleDrag.Add (m_RuleMoveInAdd);
			m_LRuleDrag.Add (m_RuleFacto);
			m_LRuleDrag.Add (new RlRuleDistribute3());
			m_LRuleDrag.Add (new RlRuleMoveToBubble ());
			m_LRuleDrag.Add (new RlRuleMoveInBoard ());
		}

		/// <summary>
		/// Does not call base.Start, so the deck is shown rather than hidden.
		/// </summary>
		public override void Start()
		{
			LevelController.instance.m_DeckIsVisible = true;
		}

		public override bool IsTurnInDeckActive ()
		{
			// Returns the turn-in-deck rule's own active state, where the base tool returns false.
			return (m_RuleTurnInDeck.IsActive ());
		}

		public override void UpdateWaiting ()
		{
			m_RuleDeckToAdd.UpdateDeckCardWantsToGo ();
			m_RuleDeckToDiv.UpdateDeckCardWantsToGo ();
			m_RuleDeckToMult.UpdateDeckCardWantsToGo ();
		}

		/// <summary>
		/// Records whether the drag callback is currently removed, so SetUpCardDrag is called only
		/// when the state changes, not every frame.
		/// </summary>
		public bool m_UpDrag = false;
		public override void Update ()
		{
		    // While the factorize rule has a slot action, null is passed as the drag callback;
		    // once it is cleared, the manager's UpdateDragCard is passed again.
		    if (m_RuleFacto.m_ActionShowSlot != null)
		    {
				if (!m_UpDrag)
				{
					m_UpDrag = true;
					RlRuleMgr.SetUpCardDrag (null);
			    }
		    }
		    else
		    {
				if (m_UpDrag)
				{
					m_UpDrag = false;
					RlRuleMgr.SetUpCardDrag (new RlRuleMgr.VoidDelegate(RlRuleMgr.m_Inst.UpdateDragCard));
				}
		    }
		}
	}
}
