/*
 * Base rule for drag-and-drop snapping. It keeps the snap targets offered during a drag, picks the
 * one under the pointer and draws the snap effect toward it. RightOf, LeftOf, Under and On build
 * the rectangles that targets are laid out in. RegisterSnapTarget puts each target both in this
 * rule's list and in RlSnapMgr. During a drag, the first pass offers the nearest hit through the
 * shared TargetInfo. The second pass stores it in m_RSTFound and marks this rule as RlRuleMgr's
 * SnappedRule, and ExecuteSnappingDragMove drops the highlight when the pointer leaves.
 * GUIDrawSnap reads m_RSTFound every frame, and Abort or StartSnapTarget clear the state between
 * drags.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Utilities.Log;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;

using Logger = TalreLin.Algebra.Utilities.Log.Logger;
using GeometryUtility = TalreLin.Algebra.Utilities.GeometryUtility;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Rules {
public class RlRuleSnapTargetBase : RlRuleBase
{
    private Logger m_Logger;

    public RlRuleSnapTargetBase()
	{
	    m_Logger = LogManager.getLogger(GetType(), Level.Error);
	}


    /// <summary>
    /// Targets offered by this rule for the current drag; StartSnapTarget and Abort clear only this
    /// list, not what was handed to RlSnapMgr.
    /// </summary>
    internal List<RlSnapTarget> m_LSnapTarget = new List<RlSnapTarget>();
    /// <summary>
    /// Card whose drag started this rule; it is made a phantom at drag start and restored in
    /// ExecuteDragEnd.
    /// </summary>
    internal Card               m_CardStart;
    /// <summary>
    /// Target currently snapped to, set in the second drag pass and read by GUIDrawSnap each frame;
    /// null means the snap effect is hidden.
    /// </summary>
    internal RlSnapTarget		m_RSTFound;
    public bool                 m_GauffreFromLeft = false;

    /// <summary>
    /// Static, so it affects every instance; when true, GUIDrawSnap also paints each active
    /// target's rectangle.
    /// </summary>
    static public bool          DebugSnap = false;

#region snap target creation
    internal void               RegisterSnapTarget(RlSnapTarget _Rst)
                                {
                                    m_LSnapTarget.Add(_Rst);
                                    RlSnapMgr.AddSnapTarget(_Rst);
                                }

    /// <summary>
    /// Strip to the right of a card. Its width is the visible width capped at CardSize and halved
    /// in in-line mode, and its height is a quarter of the visible height, centred vertically. E.g.
    /// visible 200×100 with CardSize 80 gives an 80×25 rect (40×25 in line) at x = card x + 200, y
    /// = card y + 37.5.
    /// </summary>
    static public Rect          RightOf(Card _Card, int _decal = 0)
                                {
        Rect  Rect = RlRuleSnapTargetBase.On(_Card);
        float width = Rect.width > AppStatusManager.CardSize ? AppStatusManager.CardSize : Rect.width;
        float height = Rect.height;


        if (Board.m_Instance.m_IsInLine)
        {
            width /= 2;
        }


        height /= 4;



        Rect r = new Rect(0,0, width, height);
        r.x = _Card.m_WG2.x + Rect.width;
        r.y = _Card.m_WG2.y + Rect.height/2 - height/2;

        return r;
    }

    /// <summary>
    /// Same size as RightOf, but placed so its right edge meets the card's left edge (x = card x −
    /// width).
    /// </summary>
    static public Rect          LeftOf(Card _Card, int _decal = 0)
                                {
        Rect  Rect = RlRuleSnapTargetBase.On(_Card);
        float width = Rect.width > AppStatusManager.CardSize ? AppStatusManager.CardSize : Rect.width;
        float height = Rect.height;

        if (Board.m_Instance.m_IsInLine)
        {
            width /= 2;
        }

        height /= 4;

        Rect r = new Rect(0,0, width, height);
        r.x = _Card.m_WG2.x - width;
        r.y = _Card.m_WG2.y + Rect.height/2 - height/2;

        return r;
    }

    /// <summary>
    /// Strip below a card. It has the full visible width and a height capped at CardSize then
    /// halved, and it sits below the card's bottom by three quarters of its own height. E.g.
    /// visible 200×100 with CardSize 80 gives height 40 and y = card y + 130.
    /// </summary>
    static public Rect          Under(Card _Card)
                                {
        Rect R = RlRuleSnapTargetBase.On(_Card);
        float width  = R.width;
        float height = R.height > AppStatusManager.CardSize ? AppStatusManager.CardSize : R.height;

        height /= 2;

        Rect r = new Rect(0,0, width, height);
        r.x = _Card.m_WG2.x + R.width/2  - width/2 ;
        r.y = _Card.m_WG2.y + R.height + height * 3 / 4;

        return r;
    }

    /// <summary>
    /// Sizes for the placement helpers come from the visible rect, while their origin comes from
    /// m_WG2.
    /// </summary>
    static public Rect          On(Card _Card)
                                {
        return _Card.GetVisibleCardRect();
    }

#endregion


#region generic system


    /// <summary>
    /// Call before registering the targets of a new drag, so stale targets and a previous snap
    /// cannot be picked.
    /// </summary>
    public void                 StartSnapTarget()
                                {
        m_RSTFound = null;
        m_LSnapTarget.Clear();
    }

    public override void        ExecuteDragStart(MouseController.Evt _Evt, Card _Card)
                                {
        m_CardStart = _Card;
        m_CardStart.m_IsPhantom = true;
    }


    /// <summary>
    /// Returns the active target whose enlarged area contains P and whose centre is nearest P, or
    /// null. Each rect grows on each axis by CardSize times the board zoom, half on each side.
    /// _CurrentTarget grows 1.2 times as much horizontally, so a held snap is harder to lose. E.g.
    /// with CardSize 80 and zoom 1, the width grows by 80, or by 96 for the current target.
    /// </summary>
    public RlSnapTarget         FindSnapTargetAtPos(Vector2 P, RlSnapTarget _CurrentTarget)
                                {
	    float Dist = -1;
	    float MinMaxDist = 0;
        float BoostTmp;

        RlSnapTarget RlsFound = null;

        float ZoomBoard = 1f;
        // The growth follows the zoom of the board side that P is judged to be in; elsewhere it
        // stays 1.
        if (Board.m_Instance.IsInBoardLeft(P, 10)) {
            ZoomBoard = Board.m_ZoomBoardLeft;
        }
        else if (Board.m_Instance.IsInBoardRight(P, 10)) {
            ZoomBoard = Board.m_ZoomBoardRight;
        }

        // better for dev ? Expend all snap area
        float Zoom = 1;
        if (RlRuleMgr.m_Inst.m_NonAutoRule != null)
        {
            // god mode to help developper
            Zoom = 10;
	    }

	    foreach (RlSnapTarget rlt in m_LSnapTarget)
        {
            if (rlt.m_IsActive)
            {
		        Rect R = rlt.m_SnapToSee.m_WG2;

                if (rlt == _CurrentTarget)
                {
                    // easier to grab the same card
                    BoostTmp = 1.2f;
                }
                else
                {
                    BoostTmp = 1f;
                }

                R.x -= AppStatusManager.CardSize /2 * ZoomBoard * BoostTmp * Zoom;
                R.y -= AppStatusManager.CardSize /2 * ZoomBoard * Zoom;
                R.width  += AppStatusManager.CardSize * ZoomBoard * BoostTmp * Zoom;
                R.height += AppStatusManager.CardSize * ZoomBoard * Zoom;

		        // The growth is symmetric, so R.center is the target's own centre; on equal
		        // distances the strict < keeps the earlier target in list order.
		        if(R.Contains(P))
                {
			        Dist = Vector2.Distance(P, R.center);
			        if(RlsFound == null || Dist < MinMaxDist)
                    {
				        RlsFound   = rlt;
				        MinMaxDist = Dist;
			        }
		        }
	        }
        }
        return RlsFound;
    }

    /// <summary>
    /// Competes through the shared TargetInfo: this rule writes its target only when the pointer's
    /// distance to the target's associated card rect beats DistMin, and returns true only then.
    /// </summary>
    public override bool        ExecuteDragMoveFirstPass(MouseController.Evt _Evt, ref TargetInfo _TargetInfo)
                                {
        Vector2  Pos = _Evt.m_Pos;

        // Passing null means no stickiness boost in this first search.
        RlSnapTarget RlSTFound = FindSnapTargetAtPos(Pos, null);
        // search for the closest
        foreach (RlSnapTarget Rlst in m_LSnapTarget)
        {
            if (Rlst == RlSTFound)
            {

                // must be inside
                float d = GeometryUtility.DistToRect(RlSTFound.m_AssociatedCard.m_WG2, Pos);
                if (d < _TargetInfo.DistMin)
                {
                    _TargetInfo.DistMin = d;
                    _TargetInfo.m_Target = RlSTFound;
                    return true;
                }
            }
        }
        return false;
    }


    public override void        ExecuteDragMoveSecondPass(MouseController.Evt _Evt, TargetInfo _TargetInfo)
                                {
        // we reusing same code to snap !
        m_RSTFound = _TargetInfo.m_Target;
        // Requires a non-null m_Target, which holds when this rule won the first pass.
        m_RSTFound.m_SnapToSee.m_IsSnapSelected = true;

        RlRuleMgr.m_Inst.SnappedRule = this;
    }



    /// <summary>
    /// Re-searches with the current target boosted. If the pointer left every area or another
    /// target is now nearer, the highlight and SnappedRule are dropped, while m_RSTFound keeps its
    /// value.
    /// </summary>
    public override void        ExecuteSnappingDragMove(MouseController.Evt _Evt)
                                {
        Vector2 Pos = _Evt.m_Pos;

	    RlSnapTarget RlSTFound = FindSnapTargetAtPos(Pos, m_RSTFound);
        if (RlSTFound == null || RlSTFound != m_RSTFound)
        {
            m_RSTFound.m_SnapToSee.m_IsSnapSelected = false;
            RlRuleMgr.m_Inst.SnappedRule = null;
        }
    }

    public override bool        ExecuteDragEnd(MouseController.Evt _Evt, Card _Card)
                                {
        if (m_CardStart != null)
        {
            m_CardStart.SetPhantom(false);
        }
        else
        {
            m_Logger.Error ("ExecuteDragEnd: null CardStart");
        }

        return false; // It is taken in account in rlruleany
    }

    public override void        NonAutoAbortDrag()
                                {
        m_RSTFound = null;
    }

    /// <summary>
    /// Zoom-in animation for a target rect. Up to _t = 0.5 the rect is scaled about its centre by f
    /// = 1 + 10·e^(−t/0.12); later it is returned unchanged. E.g. t = 0 gives 11×, t = 0.12 about
    /// 4.7×, and t = 0.5 about 1.15×.
    /// </summary>
    static public Rect          DoZoomTarget(Rect _R, float _t)
                                {
        if (_t > 0.5f)
        {
            return _R;
        }

		Rect R = _R;

        float f = 1.0f + 10f * Mathf.Exp(- _t / 0.12f);

        R.width *= f;
        // Shifting by half of the growth keeps the centre fixed; the same is done for the height.
        R.x += (_R.width - R.width)/2f;

        R.height *= f;
        R.y += (_R.height - R.height)/2f;

        return  R;
	}

    public override void        Abort()
                                {
        m_LSnapTarget.Clear();
        m_RSTFound = null;
        m_CardStart = null;
        base.Abort();
    }

    public bool                 IsOneActivTarget()
                                {
        foreach (RlSnapTarget rlt in m_LSnapTarget)
        {
            if (rlt.m_IsActive)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Frame countdown shared by all instances. It is set to 3 when the snapped target changes and
    /// lowered by one per draw, so the change frame sees 2 and the following frames see 1, then 0.
    /// </summary>
    static public int NewOne = 0;
    /// <summary>
    /// Target drawn in the previous frame, compared each frame to detect a change.
    /// </summary>
    private RlSnapTarget m_RSTFoundPrior = null;
    public override void        GUIDrawSnap()
                                {
        if (DebugSnap)
        {
            foreach (RlSnapTarget rlt in m_LSnapTarget)
            {
                if (rlt.m_IsActive)
                {
            Rect r = rlt.m_SnapToSee.m_WG2;

            GUI.DrawTexture(GUIUtility.AdaptToScreenRect(r, false), CardGroupMult.m_TexGauffre);

            }
            }
        }


        // With no snap, the effect is parked and hidden, and the prior target is forgotten so the
        // next snap counts as new.
        if (m_RSTFound == null)
        {
            RlSnapMgr.m_SnapFx.SetPos(Vector2.zero, Vector2.zero);
            // reset special fx
            RlSnapMgr.m_SnapFx.ShowFx(false);

            m_RSTFoundPrior = null;

            return;
        }

        if (m_RSTFoundPrior != m_RSTFound)
        {
            NewOne = 3;
        }

        NewOne = Mathf.Max(0, NewOne - 1);


        if (m_RSTFound != null)
        {
            if (m_RSTFound.m_SnapToSee != null)
            {
                // Recorded before the dragged-card check, so a change is counted once even on a
                // frame with no dragged card.
                m_RSTFoundPrior = m_RSTFound;

                Card Card = RlRuleMgr.m_Inst.m_CardDrag;

                if (Card == null)
                {
                    return; // Drag is stop by snap mgr second pass
                }

                float decalX = 0.0f;
                float decalY = 0.0f;

                // Anchor on the side of the target that faces the card. Left targets use the
                // middle of their right edge, Right targets the middle of their left edge, Under
                // targets their top middle, and Complete targets their centre.
                switch (m_RSTFound.m_Orientation)
                {
                case RlSnapTarget.Orientation.Complete: decalX = 0.5f; decalY = 0.5f; break;
                case RlSnapTarget.Orientation.Left:     decalX = 1.0f; decalY = 0.5f; break;
                case RlSnapTarget.Orientation.Right:    decalX = 0.0f; decalY = 0.5f; break;
                case RlSnapTarget.Orientation.Under:    decalX = 0.5f; decalY = 0.0f; break;
                }


                // Centre of the dragged card: its local position plus half a CardSize.
                Vector2	Fm = new Vector2(Card.m_WL2.x + AppStatusManager.CardSize / 2f, Card.m_WL2.y + AppStatusManager.CardSize / 2f);

        // have to make one frame traveling
                Rect R = m_RSTFound.m_SnapToSee.m_WG2;
                Vector2	To = new Vector2(R.x + decalX * R.width, R.y + decalY * R.height);

                // On the change frame the effect is placed at the anchor with its start offset by
                // (10, 1) and kept hidden. From the next frame it is shown running from the card
                // centre to the anchor.
                if (NewOne == 2)
                {
                    Fm = To + new Vector2 (+10,+1);
                    RlSnapMgr.m_SnapFx.SetPos(To, Fm);
                    RlSnapMgr.m_SnapFx.ShowFx(false);
                }
                else
                {
                    RlSnapMgr.m_SnapFx.SetPos(To, Fm);
                    RlSnapMgr.m_SnapFx.ShowFx(true);
                }
            }
        }
    }
    #endregion
}
}
