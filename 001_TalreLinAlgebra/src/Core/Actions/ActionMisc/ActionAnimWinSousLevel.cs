/*
 * Builds the action sequences used when a card is won: straight or arched flights of a card to the
 * screen centre or to a given point, and a squash-and-stretch blurp on either the card itself or a
 * texture shown over it. Each factory method only creates and returns an ActionSerie or an
 * ActionCardGoTo, and the caller runs it. Arched paths are made of four ActionCardGoTo steps
 * through points at 25%, 50% and 75% of the straight line, each lifted upward, with speeds that
 * grow along the way.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Utilities;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionAnimWinSousLevel : Actions.ActionCard.ActionCardBase
    {
   

        public ActionAnimWinSousLevel()
        {
        }

        public ActionCardGoTo CreateAnimGoToCenter(Card mcb)
        {
            Vector2 posFinal;
            posFinal.x = (GUIUtility.IpadScreen.x / 2 - mcb.m_WG2.width / 2) + (mcb.m_DecalCardX / 2);
            // The target is the top-left corner that centres the card, adjusted by half its
            // m_DecalCard offsets and raised 100 reference units scaled by the screen ratio.
            posFinal.y = (GUIUtility.IpadScreen.y / 2 - mcb.m_WG2.height / 2) + (mcb.m_DecalCardY / 2) - 100 * GUIUtility.GetScreenRefRatio();

            return new ActionCardGoTo(mcb, posFinal, 800f);
        }

        /// <summary>
        /// Uses the same centre target as CreateAnimGoToCenter, but the card reaches it along an
        /// arc after the card-to-box sound plays.
        /// </summary>
        public ActionSerie CreateAnimGoToCenterCurb(Card mcb)
        {
            Vector2 posFinal;
            posFinal.x = (GUIUtility.IpadScreen.x / 2 - mcb.m_WG2.width / 2) + (mcb.m_DecalCardX / 2);
            posFinal.y = (GUIUtility.IpadScreen.y / 2 - mcb.m_WG2.height / 2) + (mcb.m_DecalCardY / 2) - 100 * GUIUtility.GetScreenRefRatio();
            Vector2 posInit = mcb.GetGlobalPos();// supposed to be it...

            ActionSerie tmpSerieAction = new ActionSerie();

            // play schompf sound
            ActionPlaySound tmpAction = ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_CardsToBox");
            tmpSerieAction.AddAction(tmpAction);

            Vector2 newTarget;
            float rate = .25f;

            // Linear interpolation, then a lift. With posInit (0, 400) and posFinal (400, 0), rate
            // 0.25 gives (100, 300) and then (100, 275). In GUI coordinates a smaller y is higher,
            // so the 25/40/25 lifts bow the path upward.
            newTarget.x = posInit.x * (1 - rate) + rate * posFinal.x;
            newTarget.y = posInit.y * (1 - rate) + rate * posFinal.y;
            newTarget.y -= 25;
            tmpSerieAction.AddAction(new ActionCardGoTo(mcb, newTarget, 400f));

            rate = .5f;

            newTarget.x = posInit.x * (1 - rate) + rate * posFinal.x;
            newTarget.y = posInit.y * (1 - rate) + rate * posFinal.y;
            newTarget.y -= 40;
            tmpSerieAction.AddAction(new ActionCardGoTo(mcb, newTarget, 500f));


            rate = .75f;

            newTarget.x = posInit.x * (1 - rate) + rate * posFinal.x;
            newTarget.y = posInit.y * (1 - rate) + rate * posFinal.y;
            newTarget.y -= 25;
            tmpSerieAction.AddAction(new ActionCardGoTo(mcb, newTarget, 600f));

            tmpSerieAction.AddAction(new ActionCardGoTo(mcb, posFinal, 700f));

            // The card is destroyed once it reaches the centre, as the last step of the series.
            tmpSerieAction.AddAction(new ActionCardDestroy(mcb));

            return tmpSerieAction;
        }

        public ActionSerie CreateActionBlurp(Card mcb)
        {
            ActionSerie tmpSerieAction = new ActionSerie();
            // The eating sound plays only for the DB game; the zoom steps run in every case.
            if (PrefMgr.m_Game == PrefMgr.Game.DB)
            {
                // play schompf sound
                ActionPlaySound tmpAction = ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_DragonEats");
                tmpSerieAction.AddAction(tmpAction);
            }

            float timeDelay = .1f;

            // Eight 0.1 s zoom steps, 0.8 s in total: stretched wide, squashed, stretched tall,
            // back to normal, done twice, all scaled by CardZoomFactor.
            tmpSerieAction.AddAction(new ActionCardZoom(mcb, new Vector2(1.22f, 1f) * AppStatusManager.CardZoomFactor, timeDelay));
            tmpSerieAction.AddAction(new ActionCardZoom(mcb, new Vector2(.9f, .9f) * AppStatusManager.CardZoomFactor, timeDelay));
            tmpSerieAction.AddAction(new ActionCardZoom(mcb, new Vector2(1f, 1.22f) * AppStatusManager.CardZoomFactor, timeDelay));
            tmpSerieAction.AddAction(new ActionCardZoom(mcb, new Vector2(1f, 1f) * AppStatusManager.CardZoomFactor, timeDelay));

            tmpSerieAction.AddAction(new ActionCardZoom(mcb, new Vector2(1.22f, 1f) * AppStatusManager.CardZoomFactor, timeDelay));
            tmpSerieAction.AddAction(new ActionCardZoom(mcb, new Vector2(.9f, .9f) * AppStatusManager.CardZoomFactor, timeDelay));
            tmpSerieAction.AddAction(new ActionCardZoom(mcb, new Vector2(1f, 1.22f) * AppStatusManager.CardZoomFactor, timeDelay));
            tmpSerieAction.AddAction(new ActionCardZoom(mcb, new Vector2(1f, 1f) * AppStatusManager.CardZoomFactor, timeDelay));

            return tmpSerieAction;
        }

        public ActionSerie CreateActionBlurp(Card mcb, Texture2D _cardTex)
        {
            ActionSerie tmpSerieAction = new ActionSerie();

            // play schompf sound
            ActionPlaySound tmpAction = ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_DragonEats");
            tmpSerieAction.AddAction(tmpAction);

            float timeDelay = .1f;

            float cumulativeTime = 0;

            // The texture is placed at the card's centre, nudged 5 right and 25 up.
            Vector2 posZone = new Vector2(mcb.m_WG2.x + (mcb.m_WG2.width / 2), mcb.m_WG2.y + (mcb.m_WG2.height / 2));
            posZone.x += 5;
            posZone.y -= 25;

            ActionShowTexture showAction = new ActionShowTexture(posZone, Vector2.one, _cardTex, timeDelay * 8f);
            // The default targets are cleared so that only the eight scale keys below drive the
            // texture.
            showAction.m_LPosTarget.Clear();
            showAction.m_DoPosCenteredZoom = true;

            List<Vector2> lScales = new List<Vector2>();

            lScales.Add(new Vector2(1.22f, 1f) * AppStatusManager.CardZoomFactor);
            lScales.Add(new Vector2(.9f, .9f) * AppStatusManager.CardZoomFactor);
            lScales.Add(new Vector2(1f, 1.22f) * AppStatusManager.CardZoomFactor);
            lScales.Add(new Vector2(1f, 1f) * AppStatusManager.CardZoomFactor);

            foreach (Vector2 scale in lScales)
            {
                // cumulativeTime is incremented before use, so the keys fall at 0.1, 0.2 … 0.8 s,
                // which matches the 0.8 s duration given to ActionShowTexture.
                showAction.m_LPosTarget.Add(new PosTarget(posZone, scale, cumulativeTime += timeDelay, 1, 0, false));
            }
            foreach (Vector2 scale in lScales)
            {
                showAction.m_LPosTarget.Add(new PosTarget(posZone, scale, cumulativeTime += timeDelay, 1, 0, false));
            }

            tmpSerieAction.AddAction(showAction);
            return tmpSerieAction;
        }

        public ActionSerie CreateAnimGoToPosParabola(Card mcb, Vector2 _PosDst, float _Height, float _SpeedStart, float _SpeedEnd)
        {
            // The start is taken from m_WG2's x and y, so the arc begins at the card's current
            // rect position.
            Vector2 posInit;// supposed to be it...
            posInit.x = mcb.m_WG2.x;
            posInit.y = mcb.m_WG2.y;

            ActionSerie tmpSerieAction = new ActionSerie();


            // play schompf sound
            ActionPlaySound tmpAction = ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_CardsToBox");
            tmpSerieAction.AddAction(tmpAction);


            Vector2 newTarget;
            float rate = .25f;

            newTarget.x = posInit.x * (1 - rate) + rate * _PosDst.x;
            newTarget.y = posInit.y * (1 - rate) + rate * _PosDst.y;
            // The lift is 5/8 of _Height at the quarter points and the full _Height at the middle.
            newTarget.y -= _Height * 5 / 8;
            tmpSerieAction.AddAction(new ActionCardGoTo(mcb, newTarget, _SpeedStart));

            rate = .5f;

            newTarget.x = posInit.x * (1 - rate) + rate * _PosDst.x;
            newTarget.y = posInit.y * (1 - rate) + rate * _PosDst.y;
            newTarget.y -= _Height;
            // Speeds move from _SpeedStart to _SpeedEnd in thirds: with 300 and 900, the four legs
            // run at 300, 500, 700 and 900.
            tmpSerieAction.AddAction(new ActionCardGoTo(mcb, newTarget, _SpeedEnd / 3 + _SpeedStart * 2 / 3));


            rate = .75f;

            newTarget.x = posInit.x * (1 - rate) + rate * _PosDst.x;
            newTarget.y = posInit.y * (1 - rate) + rate * _PosDst.y;
            newTarget.y -= _Height * 5 / 8;
            tmpSerieAction.AddAction(new ActionCardGoTo(mcb, newTarget, _SpeedEnd * 2 / 3 + _SpeedStart / 3));

            // The last leg lands exactly on _PosDst; unlike the centre flight, this series does
            // not destroy the card.
            tmpSerieAction.AddAction(new ActionCardGoTo(mcb, _PosDst, _SpeedEnd));

            return tmpSerieAction;
        }


    }
}
