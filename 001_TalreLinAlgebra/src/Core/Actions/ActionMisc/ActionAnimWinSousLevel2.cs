/*
 * Plays the end-of-level animation for a result that is not a straight win. StartAction moves
 * m_Card to the centre, and the background object "Fond" fades while that move runs. After a 1.5 s
 * pause, CreateActionExpulseFood reads the shared LevelResult. It flies a clone of each card the
 * player found to a mirrored spot on the board, and each card they missed to a free spot on the
 * side chosen by m_CaisseIsOnLeftSide. It also plays a losing particle effect over each wrong
 * player card. All of these start on one running stagger. The last stage ends after 1.5 s, or at
 * once if the screen is touched.
 */
using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Display;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Utilities;
using TalreLin.LegacyGUIElements;
using UnityEngine;
using Rect = UnityEngine.Rect;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
using GUITexture = TalreLin.LegacyGUIElements.GUITexture;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionAnimWinSousLevel2 : ActionAnimWinSousLevel
    {
        private enum State
        {
            Goto,
            FirstWait,
            AttractFood,
            Eat,
            Wait
        }
        private State m_State;
        private ActionCardGoTo m_ActionGoto;
        private ActionParallel m_ActionAttractFood;
        private ActionWait m_ActionEat;
        private ActionWait m_ActionWait;
        /// <summary>
        /// Found by name once, in the constructor. The Goto stage reads and writes its GUITexture
        /// colour every frame.
        /// </summary>
        private GameObject TheFond;
        private LevelResult m_LevRes;
        /// <summary>
        /// Rectangles of the target spots already assigned in the current CreateActionExpulseFood
        /// pass. The list is cleared at the start of that pass and passed to FindFurtherPosition by
        /// GetEmptyPos, so each new spot is chosen with the earlier ones known.
        /// </summary>
        private List<Rect> m_LRect = new List<Rect>();

        public ActionAnimWinSousLevel2()
        {
            TheFond = GameObject.Find("Fond");
            m_LevRes = LevelResult.instance;
           
        }
        public override void StartAction()
        {
            m_ActionGoto = CreateAnimGoToCenter(m_Card);
            m_State = State.Goto;
        }
        private ActionParallel CreateActionExpulseAndWin()
        {
            ActionParallel actionParall = new ActionParallel();

            actionParall.AddAction(CreateActionExpulseFood());

            return actionParall;
        }
        /// <summary>
        /// Picks the board rectangle for the side named by m_CaisseIsOnLeftSide and asks for a
        /// position given the rectangles in m_LRect. In line layout the result is raised by half a
        /// card. For example, with CardSize 100 it ends up 50 units higher.
        /// </summary>
        private Vector2 GetEmptyPos()
        {
            Vector2 vRes;
            if (m_LevRes.m_CaisseIsOnLeftSide)
            {
                vRes = DisplayManager.FindFurtherPosition(Board.m_Instance.m_RectBoard1, m_LRect);
            }
            else
            {
                vRes = DisplayManager.FindFurtherPosition(Board.m_Instance.m_RectBoard2, m_LRect);
            }
            if (Board.m_Instance.m_IsInLine)
            {
                vRes.y -= AppStatusManager.CardSize / 2;
            }

            return vRes;
        }
        /// <summary>
        /// Runs three passes that share the counter nbpart, so the stagger keeps rising across
        /// them: waits of 0, 0.5, 1.0 s and so on. The first pass handles found cards, the second
        /// handles missing cards, and the third handles wrong player cards. m_LFound must line up
        /// by index with m_BestSolution.m_LEqtGroupElt, and m_LIsGood with
        /// m_PlayerSolution.m_LEqtGroupElt. Each needs at least as many entries as the array that
        /// is looped over, or the indexer throws.
        /// </summary>
        private ActionParallel CreateActionExpulseFood()
        {
            ActionParallel actionParall = new ActionParallel();
         
            ActionSerie actionS;
            float nbpart = 0.0f;

            GameObject PrefabPS2Win = GameObject.Find("ParticleWin") as GameObject;
            GameObject PrefabPS2Loose = GameObject.Find("ParticleLoose") as GameObject;
            m_LRect.Clear();
            for (int i = 0; i < m_LevRes.m_LFound.Length; ++i)
            {
                if (m_LevRes.m_LFound[i] != null)
                {
                    Card c1 = m_LevRes.m_LFound[i].Clone();
                    // The target is the mirrored position of the card's top-right corner. The
                    // rectangle recorded for it is centred on that target and sized by the card's
                    // global size.
                    Vector2 v1 = Board.m_Instance.GetMirrorPos(new Vector2(c1.m_WL2.x + c1.m_WL2.width, c1.m_WL2.y));
                    Vector2 v1s = c1.GetGlobalSize();
                    m_LRect.Add(new Rect(v1.x - v1s.x / 2, v1.y - v1s.y / 2, v1s.x, v1s.y));

                    // The card's original centre is saved before m_WL2 is overwritten below. The
                    // win particle burst plays there after the flight.
                    Vector2 v1fond = new Vector2(c1.m_WL2.x + (c1.m_WL2.width / 2), c1.m_WL2.y + (c1.m_WL2.height / 2));

                    // The clone starts at the screen centre, shifted by half its decal and 100
                    // units up. Both m_WG2 and m_WL2 are set so the two positions agree.
                    c1.m_WG2.x = c1.m_WL2.x = GUIUtility.IpadScreen.x / 2 - c1.m_WG2.width / 2 + (c1.m_DecalCardX / 2);
                    c1.m_WG2.y = c1.m_WL2.y = GUIUtility.IpadScreen.y / 2 - c1.m_WG2.height / 2 + (c1.m_DecalCardY / 2) - 100;
                    // The sign comes from the best solution at the same index i, which is why the
                    // two lists must line up.
                    m_LevRes.m_EmptySide.Add(c1, m_LevRes.m_BestSolution.m_LEqtGroupElt[i].m_Positiv, false);
                    actionS = new ActionSerie();
                    actionS.AddAction(new ActionWait(nbpart * 5 / 10));
                    actionS.AddAction(CreateAnimGoToPosParabola(c1, v1, 40, 400, 600));
                    var action_par = new ActionParallel();
                    var part1 = GameObject.Instantiate(PrefabPS2Win, Vector3.zero, Quaternion.identity) as GameObject;
                    action_par.AddAction(new ActionParticle(part1, 0.5f, v1fond));
                    actionS.AddAction(action_par);
                    actionParall.AddAction(actionS);
                    nbpart++;
                }
            }
            for (int i = 0; i < m_LevRes.m_LFound.Length; ++i)
            {
                if (m_LevRes.m_LFound[i] == null)
                {
                    // For a card the player did not find, the card from the best solution is
                    // cloned instead. It gets a free spot but no particle burst.
                    Card c1 = m_LevRes.m_BestSolution.m_LEqtGroupElt[i].m_Value.Clone();
                    // GetEmptyPos runs before this card's rectangle is appended. It therefore sees
                    // every found card's spot and the earlier missing cards' spots, but not this
                    // one's.
                    Vector2 v1 = GetEmptyPos();
                    Vector2 v1s = c1.GetGlobalSize();
                    m_LRect.Add(new Rect(v1.x - v1s.x / 2, v1.y - v1s.y / 2, v1s.x, v1s.y));
                    c1.m_WG2.x = c1.m_WL2.x = GUIUtility.IpadScreen.x / 2 - c1.m_WG2.width / 2 + (c1.m_DecalCardX / 2);
                    c1.m_WG2.y = c1.m_WL2.y = GUIUtility.IpadScreen.y / 2 - c1.m_WG2.height / 2 + (c1.m_DecalCardY / 2) - 100;
                    m_LevRes.m_EmptySide.Add(c1, m_LevRes.m_BestSolution.m_LEqtGroupElt[i].m_Positiv, false);
                    actionS = new ActionSerie();
                    actionS.AddAction(new ActionWait(nbpart * 5 / 10));
                    actionS.AddAction(CreateAnimGoToPosParabola(c1, v1, 40, 400, 600));
                  
                    actionParall.AddAction(actionS);                 
                    nbpart++;
                }
            }
            for (int i = 0; i < m_LevRes.m_LIsGood.Length; ++i)
            {
                if (!m_LevRes.m_LIsGood[i])
                {
                    // The wrong player card itself is used, not a clone, and it is not moved. Only
                    // a 2.5 s losing particle effect plays at its centre.
                    Card c1 = m_LevRes.m_PlayerSolution.m_LEqtGroupElt[i].m_Value;
                    Vector2 v1 = new Vector2(c1.m_WL2.x + (c1.m_WL2.width / 2), c1.m_WL2.y + (c1.m_WL2.height / 2));
                    actionS = new ActionSerie();
                    actionS.AddAction(new ActionWait(nbpart * 5 / 10));
                    var part1 = GameObject.Instantiate(PrefabPS2Loose, Vector3.zero, Quaternion.identity) as GameObject;
                    actionS.AddAction(new ActionParticle(part1, 2.5f,  v1));
                   
                    actionParall.AddAction(actionS);
                    
                    nbpart++;
                }
            }

            return actionParall;
        }
        public override bool OnGUI()
        {
            switch (m_State)
            {
                case State.Goto:               
                    // While alpha is above 0.1 it drops by the frame time each frame. Starting
                    // from 1.0 this takes about 0.9 s of frames, and it can stop slightly below
                    // 0.1. The fade only runs during the Goto stage.
                    if (TheFond.GetComponent<GUITexture>().color.a > 0.1f)
                    {
                        Color col = TheFond.GetComponent<GUITexture>().color;
                        col.a -= Time.deltaTime;
                        TheFond.GetComponent<GUITexture>().color = col;
                    }
                    if (!m_ActionGoto.DoAction())
                    {
                        m_State = State.FirstWait;
                        m_ActionWait = new ActionWait(1.5f);
                    }
                    break;
                case State.FirstWait:
                    if (!m_ActionWait.DoAction())
                    {
                        m_State = State.AttractFood;
                        m_ActionAttractFood = CreateActionExpulseAndWin();
                        m_ActionAttractFood.StartAction();
                    }
                    break;
                case State.AttractFood:
                    if (!m_ActionAttractFood.DoAction())
                    {
                        m_State = State.Wait;
                        m_ActionWait = new ActionWait(1.5f);
                        m_ActionWait.StartAction();
                    }
                    break;
                case State.Wait:
                    // A touch or click anywhere on the screen returns false at once and ends the
                    // action early. Otherwise the action ends when the 1.5 s wait finishes.
                    if (MouseFinger.TestButton(new Rect(0, 0, Screen.width, Screen.height)))
                    {
                        return false;
                    }
                    return m_ActionWait.DoAction();
            }
            return true;
        }
    }
}
