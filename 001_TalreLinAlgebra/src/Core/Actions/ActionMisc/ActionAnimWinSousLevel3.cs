/*
 * Plays the win sequence for m_Card from the shared LevelResult, drawn through OnGUI. StartAction
 * starts the move of m_Card to the centre and clears the static CardLineList.m_ShowEqual flag.
 * After a zero-length wait, one composite action is built. It opens the card and eats the player's
 * correct cards with a single Blurp. It shows the win menu, key, Yum and dragon steps, and it
 * marks and destroys each wrong card. Delegate steps inside that action set the public m_Can…
 * flags. The textures loaded in the constructor are released in EndAction.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using Rect = UnityEngine.Rect;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionAnimWinSousLevel3 : ActionAnimWinSousLevel
    {
        public enum State
        {
            Goto,
            FirstWait,
            AttractFood,
            Eat,
            OpenBox,
            End
        }
        /// <summary>
        /// Public stage. OnGUI moves it from Goto to FirstWait, then Eat, then End. AttractFood and
        /// OpenBox are never assigned in this class.
        /// </summary>
        public State m_State;
        private ActionCardGoTo m_ActionGoto;
        private ActionParallel m_ActionAttractFood;
        private ActionParallel m_ActionOpenBox;
        private ActionWait m_ActionEat;
        private ActionWait m_ActionWait;
        private ActionSerie m_ActionBlurp;
        private Texture2D m_TexHalo;
        private Texture2D m_TexCardOpen;
        private Texture2D m_TexYum;
        private Texture2D m_TexYuck;
        /// <summary>
        /// This class only ever sets these flags to true, through ActionDelegate steps as the
        /// sequence plays. m_DoDragonTransform is read but not written here, and it defaults to
        /// false, which leaves out the dragon halo.
        /// </summary>
        public bool m_CanTriggerEatCards = false;
        public bool m_CanDisplayOpenBoxHalo = false;
        public bool m_CanShowMenuWin = false;
        public bool m_CanShowDragon = false;
        public bool m_DoDragonTransform = false;
        public LevelResult m_LevRes;
        /// <summary>
        /// Loads the four textures used by the sequence. EndAction drops these references.
        /// </summary>
        public ActionAnimWinSousLevel3()
        {
            m_LevRes = LevelResult.instance;
            m_TexHalo = Resources.Load("Images/MenuWin2/FondWin") as Texture2D;
            m_TexCardOpen = Resources.Load("Images/MenuWin2/ClefOuvert") as Texture2D;
            m_TexYum = Resources.Load("Images/MenuWin2/Yum") as Texture2D;
            m_TexYuck = Resources.Load("Images/MenuWin2/Yeurk") as Texture2D;
        }
        /// <summary>
        /// Builds one series, actionSAllBlurp. It runs a 0.25 s wait, sets the halo flag, opens or
        /// pauses on the card, and then runs actionParallOpenedbox. That parallel holds three kinds
        /// of series, all started together. Each correct card has a staggered move to the centre.
        /// One Blurp series ends in the win parallel. Each wrong card has a delayed mark, sound and
        /// destroy. The returned parallel wraps only actionSAllBlurp.
        /// </summary>
        private ActionParallel CreateActionAttractAndEatFood(Card _Card)
        {
            ActionParallel actionParall = new ActionParallel();
            
            int nbCardToEat = 0;
            int nbCardFound = 0;
            bool isTreated = false;
            ActionSerie actionSAllBlurp = new ActionSerie();
            ActionParallel actionParallOpenedbox = new ActionParallel();

            actionSAllBlurp.AddAction(new ActionWait(0.25f));
            ActionDelegate actionDeleGuiHalo = new ActionDelegate();
            // Returning false makes the step count as finished on its first call, the same
            // convention OnGUI uses with its !DoAction() checks. The flag is set and the series
            // moves on.
            actionDeleGuiHalo.DoActionEvent += () =>
                                                   {
                                                       m_CanDisplayOpenBoxHalo = true;
                                                       return (false);
                                                   };
            actionSAllBlurp.AddAction(actionDeleGuiHalo);
            // A Pokemon card is hidden and the open-card texture is shown in its place for 0.5 s.
            // Other card types get a plain 0.5 s wait, so the timing after this point matches.
            if (_Card.m_CardType == CardPrototype.CardType.Pokemon)
            {
                ActionCardDelegate actionShowCard = new ActionCardDelegate(_Card);
                actionShowCard.DoActionEvent += () =>
                                                    {
                                                        actionShowCard.m_Card.ShowCard(false);
                                                        return false;
                                                    };
                actionSAllBlurp.AddAction(actionShowCard);
            }
            Vector2 vCardPos = new Vector2(_Card.m_WG2.x, _Card.m_WG2.y);
            Vector2 vCenterCardPos = new Vector2(vCardPos.x + (_Card.m_WG2.width / 2), vCardPos.y + (_Card.m_WG2.height / 2));
            // The texture anchor is the card's centre moved 5 units right and 25 up.
            vCenterCardPos.x += 5;
            vCenterCardPos.y -= 25;
			ActionShowTexture actionkey;
            if (_Card.m_CardType == CardPrototype.CardType.Pokemon)
            {
                actionkey = new ActionShowTexture(vCenterCardPos, Vector2.one, m_TexCardOpen, 0.5f);
                actionkey.m_DoPosCenteredZoom = true;
                actionSAllBlurp.AddAction(actionkey);
            }
            else
            {
                actionSAllBlurp.AddAction(new ActionWait(0.5f));
            }
            // Blurp
            ActionSerie actionSBlurp = new ActionSerie();
            ActionParallel actionParallBlurpAndWin;
            ActionSerie actionSWin1;
            
            ActionDelegate actionDeleShowStar;
            ActionSerie actionSShowDragon;
            // On mange les bonnes cartes
            if (!LevelController.instance.levelPrototype.m_DisplayLeftSideOnly)
            {
                // The whole pass is skipped when the level shows only the left side. The loop
                // stops at the shorter of the two lists, and null entries are skipped.
                for (int i = 0; (i < m_LevRes.m_LIsGood.Length) && (i < m_LevRes.m_PlayerSolution.m_LEqtGroupElt.Count); ++i)
                {
                    if (m_LevRes.m_LIsGood[i])
                    {
                        if (m_LevRes.m_PlayerSolution.m_LEqtGroupElt[i] != null)
                        {
                            ActionSerie actionSCardEatGood = new ActionSerie();
                            nbCardFound++;
                            // Correct cards start 0.1, 0.2, 0.3 s and so on apart. nbCardFound
                            // counts only correct, non-null entries.
                            actionSCardEatGood.AddAction(new ActionWait(nbCardFound / 10.0f));
                           
                            if (PrefMgr.m_Game == PrefMgr.Game.Dream)
                            {
                                // In the Dream game with a left-only board, the card is still
                                // counted and can trigger the Blurp, but it gets no move.
                                if (!LevelController.instance.board.m_DisplayLeftSideOnly)
                                {
                                    actionSCardEatGood.AddAction(CreateAnimGoToCenterCurb(m_LevRes.m_PlayerSolution.m_LEqtGroupElt[i].m_Value));
                                }
                            }
                            else
                            {
                                actionSCardEatGood.AddAction(CreateAnimGoToCenterCurb(m_LevRes.m_PlayerSolution.m_LEqtGroupElt[i].m_Value));
                            }

                            actionParallOpenedbox.AddAction(actionSCardEatGood);

                            // The Blurp is added only for the first correct card. If no correct
                            // card exists, actionSBlurp holds only the win parallel below.
                            if (!isTreated)
                            {
                                if (_Card.m_CardType == CardPrototype.CardType.Pokemon)
                                {
                                    actionSBlurp.AddAction(CreateActionBlurp(_Card, m_TexCardOpen));
                                }
                                else
                                {
                                    actionSBlurp.AddAction(CreateActionBlurp(_Card));
                                }
                                isTreated = true;
                            }
                        }
                    }
                }
            }
            // The win parallel is always built and runs after the Blurp, if there is one. After 1
            // s it sets m_CanShowMenuWin. It shows the key texture for 1.2 s, or for other card
            // types shows the card for 1.2 s and then hides it. It may also show Yum and the
            // dragon steps.
            actionParallBlurpAndWin = new ActionParallel();

            actionSWin1 = new ActionSerie();
            actionSWin1.AddAction(new ActionWait(1));
            ActionDelegate actionDeleGui = new ActionDelegate();
            actionDeleGui.DoActionEvent += () =>
                                               {
                                                   m_CanShowMenuWin = true;
                                                   return (false);
                                               };
            actionSWin1.AddAction(actionDeleGui);
            actionParallBlurpAndWin.AddAction(actionSWin1);
            
            if (_Card.m_CardType == CardPrototype.CardType.Pokemon)
            {
                ActionShowTexture action_key2 = new ActionShowTexture(vCenterCardPos, Vector2.one, m_TexCardOpen, 1.2f);
                action_key2.m_DoPosCenteredZoom = true;
                actionParallBlurpAndWin.AddAction(action_key2);
            }
            else
            {
                ActionSerie actionSDebugCard = new ActionSerie();
                actionSDebugCard.AddAction(new ActionCardShow(_Card));
                actionSDebugCard.AddAction(new ActionWait(1.2f));
                actionSDebugCard.AddAction(new ActionCardShow(_Card, false));
                actionParallBlurpAndWin.AddAction(actionSDebugCard);
            }
           
			// Yum shows only when every m_LIsGood entry is true and the level prototype sets
			// m_ShowStarYum. With a screen ratio of 1 the texture sits 25 left of and 150 above
			// the card's top-left corner.
			if ((IsLevelResNbCardsOk() == true)
            && (LevelController.instance.levelPrototype.m_ShowStarYum == true))
            {
                Vector2 vOffsetYum = new Vector2(25, 150 * GUIUtility.GetScreenRefRatio());
                Vector2 vYumPos = vCardPos - vOffsetYum;
                ActionShowTexture actionShowYum = new ActionShowTexture(vYumPos, Vector2.one, m_TexYum, 1.0f);
                actionParallBlurpAndWin.AddAction(actionShowYum);
                float offW = 10;
                float offH = -10;
                // The text rectangle is inset by offW. It starts 5 right and 5 up of the texture
                // (+5, then -10) and is 10 narrower and 10 shorter than the texture.
                ActionShowText actionShowTextYum = new ActionShowText(new Rect(vYumPos.x + (offW / 2), vYumPos.y + (offW / 2) + offH, m_TexYum.width - offW, m_TexYum.height - offW),
                    FontManager.Type.Title, 3, "Play.Yum", 1.0f, new Color(0.117f, 0.301f, 0.341f));
                actionParallBlurpAndWin.AddAction(actionShowTextYum);
            }
            actionDeleShowStar = new ActionDelegate();
            actionDeleShowStar.DoActionEvent += () =>
                                                    {
                                                        m_CanShowDragon = true;
                                                        return (false);
                                                    };
            actionSShowDragon = new ActionSerie();
            actionSShowDragon.AddAction(new ActionWait(1.0f));
            actionSShowDragon.AddAction(actionDeleShowStar);
            actionSShowDragon.AddAction(new ActionPlaySound("Sons/SndEff_A_Victory-SHORT"));
            if (m_DoDragonTransform == true)
            {
                // This is the card's centre measured from the centre of ScreenStandard, then moved
                // 60 down. For example, a 100×100 card at (462, 334) on a 1024×768 standard gives
                // (462−512+50, 334−384+50) = (0, 0), then (0, 60).
                Vector2 vPosDragon = new Vector2(vCardPos.x - TalreLin.Algebra.App.ScreenManager.ScreenStandard.width / 2 + _Card.m_WG2.width / 2, vCardPos.y - TalreLin.Algebra.App.ScreenManager.ScreenStandard.height / 2 + _Card.m_WG2.height / 2);
                vPosDragon.y += 60;
                Vector2 vsizeDragon = new Vector2(2, 2 * GUIUtility.GetScreenRefRatio());
                // The halo starts at alpha 0 with a 4.0 duration. Its four targets share one
                // position and size and differ only in their last two values: (0, 0), (0.25, 0.5),
                // (3, 0.5) and (4, 0).
                ActionShowTexture actionHaloDragon = new ActionShowTexture(vPosDragon, vsizeDragon, m_TexHalo, 4.0f, Color.white);
                actionHaloDragon.m_Alpha = 0;
                actionHaloDragon.m_LPosTarget.Clear();
                actionHaloDragon.m_LPosTarget.Add(new PosTarget(vPosDragon, vsizeDragon, 0.0f, 0.0f));
                actionHaloDragon.m_LPosTarget.Add(new PosTarget(vPosDragon, vsizeDragon, 0.25f, 0.5f));
                actionHaloDragon.m_LPosTarget.Add(new PosTarget(vPosDragon, vsizeDragon, 3f, 0.5f));
                actionHaloDragon.m_LPosTarget.Add(new PosTarget(vPosDragon, vsizeDragon, 4f, 0f));

                actionSShowDragon.AddAction(actionHaloDragon);
            }
            actionParallBlurpAndWin.AddAction(actionSShowDragon);

            actionSBlurp.AddAction(actionParallBlurpAndWin);
            actionParallOpenedbox.AddAction(actionSBlurp);
         
            // Same bounds and null checks as the correct-card loop, but this loop picks the
            // entries marked not good.
            for (int i = 0; (i < m_LevRes.m_LIsGood.Length) && (i < m_LevRes.m_PlayerSolution.m_LEqtGroupElt.Count); ++i)
            {
                if (!m_LevRes.m_LIsGood[i])
                {
                    if (m_LevRes.m_PlayerSolution.m_LEqtGroupElt[i] != null)
                    {
                        Card cMissed = m_LevRes.m_PlayerSolution.m_LEqtGroupElt[i].m_Value;
                        int fontSizeForCardMissed = 3;
                        ActionSerie actionSCardEatNOK = new ActionSerie();
                        nbCardToEat++;
                        // This loop runs after the correct-card loop, so nbCardFound is already
                        // the final count. Wrong cards therefore start after the correct ones.
                        // With 2 correct and 2 wrong cards, the waits are 0.3+0.2 = 0.5 s and
                        // 0.6+0.2 = 0.8 s.
                        actionSCardEatNOK.AddAction(new ActionWait(nbCardToEat * 0.3f + nbCardFound / 10.0f));
                        if (PrefMgr.m_Game == PrefMgr.Game.Dream)
                        {
                            string s = TextManager.Instance.Get("Play.MissedCard");
                            Vector2 v5 = FontManager.GetFontTitle(fontSizeForCardMissed).label.CalcSize(new GUIContent(s));
                            // Subtracting the measured text size places the text's bottom-right
                            // corner at the card's centre. The text then rises 100 units toward a
                            // second target with alpha 0. m_UseTextMgr is off because s is already
                            // the looked-up text.
                            Vector2 vPos = new Vector2(cMissed.m_WL2.x + (cMissed.m_WL2.width / 2), cMissed.m_WL2.y + (cMissed.m_WL2.height / 2)) - v5;
                            ActionShowText actionMissed = new ActionShowText(vPos, vPos + new Vector2(0, -100),
                                FontManager.Type.Title, fontSizeForCardMissed, s, 1.0f);
                            actionMissed.m_UseTextMgr = false;
                            actionMissed.m_LPosTarget[1].m_Alpha = 0;
                            // The Dream game adds 1 s before the missed-card text.
                            actionSCardEatNOK.AddAction(new ActionWait(1.0f));
                            actionSCardEatNOK.AddAction(actionMissed);
                        }
                        else
                        {
                            ActionParallel actionParallYuck = new ActionParallel();
                            // The Yuck texture is centred horizontally on the card, with its
                            // bottom edge on the card's top edge.
                            Vector2 vPosYuck = new Vector2(cMissed.m_WG2.center.x - m_TexYuck.width / 2, cMissed.m_WG2.y - m_TexYuck.height);
                            ActionShowTexture actionShowYuck = new ActionShowTexture(vPosYuck, Vector2.one, m_TexYuck, 1.0f);
                            actionParallYuck.AddAction(actionShowYuck);
                            float offW = 10;
                            float offH = 10;
                            ActionShowText actionShowTextYuck = new ActionShowText(new Rect(vPosYuck.x + (offW / 2), vPosYuck.y + (offH / 2), m_TexYum.width - offW, m_TexYum.height - offH),
                                FontManager.Type.Title, 3, "Play.Yuck", 1.0f, new Color(0.161f, 0.039f, 0.239f));
                            actionParallYuck.AddAction(actionShowTextYuck);
                            actionSCardEatNOK.AddAction(actionParallYuck);
                        }

                        actionSCardEatNOK.AddAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_WrongSolution-3000"));
                        actionSCardEatNOK.AddAction(new ActionWait(0.333f));

                        // The wrong card is destroyed last in its series, after the sound and a
                        // 0.333 s pause.
                        actionSCardEatNOK.AddAction(new ActionCardDestroy(cMissed));


                        actionParallOpenedbox.AddAction(actionSCardEatNOK);
                    }
                }
            }

            actionSAllBlurp.AddAction(actionParallOpenedbox);
            actionParall.AddAction(actionSAllBlurp);

            return actionParall;
        }
        /// <summary>
        /// Returns true only when no m_LIsGood entry is false. An empty array also gives true.
        /// </summary>
        private bool IsLevelResNbCardsOk()
        {
            for (int i = 0; i < m_LevRes.m_LIsGood.Length; ++i)
            {
                if (!m_LevRes.m_LIsGood[i])
                {
                    return false;
                }
            }
            return true;
        }
        public override void StartAction()
        {
            m_ActionGoto = CreateAnimGoToCenter(m_Card);
            m_State = State.Goto;
            CardLineList.m_ShowEqual = false;
        }
        public override bool OnGUI()
        {
            switch(m_State)
            {
                case State.Goto:
                    if (!m_ActionGoto.DoAction())
                    {
                        m_State = State.FirstWait;
                       
                        // A zero-length wait, so FirstWait passes as soon as its DoAction first
                        // reports done.
                        m_ActionWait = new ActionWait(0.0f);
                    }
                    break;
                case State.FirstWait:
                    if (!m_ActionWait.DoAction())
                    {
                        m_State = State.Eat;
                        m_ActionAttractFood = CreateActionAttractAndEatFood(m_Card);
                        m_ActionAttractFood.StartAction();
                    }
                    break;
                case State.Eat:
                    // OnGUI is called on the composite every frame before DoAction, so its texture
                    // and text steps get drawn. This OnGUI always returns true, in every stage
                    // including End.
                    m_ActionAttractFood.OnGUI();
                    if(!m_ActionAttractFood.DoAction())
                    {
                        m_ActionWait = new ActionWait(0.0f);
                        m_ActionWait.StartAction();
                        m_State = State.End;
                    }
                    break;
                case State.OpenBox:
                    break;
                case State.End:
                    break;               
            }
            return true;
        }
        /// <summary>
        /// Clears the four texture references set in the constructor. Nothing here loads them
        /// again, so CreateActionAttractAndEatFood must not run after this.
        /// </summary>
        public override void EndAction()
        {
            m_TexHalo = null;
            m_TexCardOpen = null;
            m_TexYum = null;
            m_TexYuck = null;
        }
    }
}
