/*
 * Plays a looping bounce-and-squash animation on a card, alongside an end-of-level fade and an
 * optional radar ring. StartAction records the card's rect and the background's pixel inset,
 * starts the fade and the radar, and sets the step counter to the wait step. DoAction then runs a
 * seven-step cycle and starts one zoom or wait sub-action per step, only after the previous one
 * reports it has finished. OnGUI draws the radar until it ends, and draws the fade. EndAction
 * stops the sub-effects and clears the card, so SetCard must be called again before another
 * StartAction; the radar is not recreated.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Equations;
using static TalreLin.Algebra.Core.Equations.CardGroup;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.App;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionAnimX : ActionCard.ActionCardBase
    {
        private GameObject TheFond;
        private Vector2 StartPosKey;

        //Animations
        private readonly Vector2 m_ZoomEcrasement = new Vector2(1.2f, 0.75f);
        /// <summary>
        /// Sub-action currently playing. DoAction returns early while it still runs, so the step
        /// switch only advances once it finishes. It is null before the first step, which lets the
        /// switch run on the first frame.
        /// </summary>
        private ActionStandard.ActionBase m_ActZoom = null;
        private ActionFreeXEndLevel m_ActFade = null;
        /// <summary>
        /// False before StartAction and after EndAction; while false, DoAction reports the action
        /// as done.
        /// </summary>
        private bool m_DoAction = false;
        /// <summary>
        /// Squashed-card position, computed once in StartAction from the start position and the
        /// squash zoom.
        /// </summary>
        private Vector2 m_PosEcrasement;
        private Vector2 m_PosMontee;
        private Rect R, RFond;

        private ActionParticleWizz m_ActionParticleWizz;
        private ActionRadar m_ActionRadar;
        private bool m_ActionRadarIsFinished;
        private readonly bool m_UseParticleWizz = false;
        /// <summary>
        /// Current position in the cycle 5 → 6 → 0 → 1 → 2 → 3 → 4 → 5.
        /// </summary>
        private int m_Step;

        /// <summary>
        /// The radar ring exists only when requested here; with no radar, every radar branch below
        /// is skipped.
        /// </summary>
        public ActionAnimX(bool _DoRadar)
        {
            if(_DoRadar)
            {
                m_ActionRadar = new ActionRadar();
            }
            else
            {
                m_ActionRadar = null;
            }
        }

        /// <summary>
        /// Also hands the card to the radar so its ring is centred on the card.
        /// </summary>
        public override void SetCard(Card _Card)
        {
            m_Card = _Card;

            if(m_ActionRadar != null)
            {
                m_ActionRadar.SetCardCenter(m_Card);
            }
        }

        public override void StartAction()
        {
            m_DoAction = true;

            // Needs a GameObject named "Fond" in the scene: GameObject.Find returns null
            // otherwise, and the next line would throw.
            TheFond = GameObject.Find("Fond");
            // The original inset is kept so that step 4 can restore it after step 3 nudges it.
            RFond = TheFond.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().pixelInset;

            StartPosKey.x = m_Card.m_WL2.x;
            StartPosKey.y = m_Card.m_WL2.y;

            m_PosEcrasement = StartPosKey;
            // Moves x left by half the extra width. For example, a card 100 wide at zoom 1.2
            // becomes 120 wide, so x drops by 10 and the card stays horizontally centred.
            m_PosEcrasement.x -= (m_ZoomEcrasement.x - 1.0f) * 0.5f * m_Card.m_WL2.width;
            // Moves y down by the height lost. For example, a card 80 high at zoom 0.75 loses 20,
            // so y grows by 20.
            m_PosEcrasement.y += (1.0f - m_ZoomEcrasement.y) * m_Card.m_WL2.height;

            GameObject Part = GameObject.Find("ParticleCaisse");
            // The particle burst, the radar and the DrawX box fade-out start only when a
            // "ParticleCaisse" object exists.
            if (Part != null)
            {
                Vector3 V = m_Card.GetVisibleCardRect().center;
                // The particle burst is created only when m_UseParticleWizz is true.
                if (m_UseParticleWizz)
                {
                    m_ActionParticleWizz = new ActionParticleWizz(Part, 1.5f, V);
                    m_ActionParticleWizz.StartAction();
                }

                if (m_ActionRadar != null)
                {
                    m_ActionRadar.SetCenter( V );
                    m_ActionRadar.SetCardCenter(m_Card);
                    m_ActionRadar.StartAction();
                    // DoAction sets this flag true once the radar's ring (m_Duration, 1.5 s) is over;
                    // until then OnGUI draws it.
                    m_ActionRadarIsFinished = false;
                }

                LevelController.instance.m_DrawX.FxBoxStartDisappear();
            }

            // Starting at step 5 makes the cycle open with the 2 s wait rather than a bounce.
            m_Step = 5;

            // A fresh fade is built on every start, bound to the current card.
            m_ActFade = new ActionFreeXEndLevel(m_Card);
            m_ActFade.StartAction();
        }

        public override bool DoAction()
        {
            if (!m_DoAction)
            {
                return false;
            }

            // The particle action is dropped once it reports it has finished.
            if (m_ActionParticleWizz != null && !m_ActionParticleWizz.DoAction())
            {
                m_ActionParticleWizz = null;
            }

            if (!m_ActionRadarIsFinished && m_ActionRadar  != null)
            {
                m_ActionRadarIsFinished = !m_ActionRadar.DoAction();
            }

            // The fade is ticked every frame and its return value is ignored, so the fade never
            // ends this action.
            m_ActFade.DoAction();

            // While the current zoom or wait is still running, the frame stops here and the step
            // does not change.
            if ( m_ActZoom != null && m_ActZoom.DoAction())
            {
                return true;
            }

            // Steps: 6 squashes; 0 rises 20 px; 1 rises to 30 px; 2 returns to the start; 3
            // squashes again with a click sound and shifts the background 2 px; 4 returns and
            // restores the background; 5 waits 2 s.
            switch(m_Step)
            {
                case 0:
                    m_PosMontee = StartPosKey;
                    m_PosMontee.y -=20.0f;

                    m_ActZoom = new ActionCard.ActionCardZoom(m_Card, m_PosMontee, 
                                            Vector2.one * AppStatusManager.CardZoomFactor, 0.16f);
                    m_ActZoom.StartAction();
                    m_Step = 1;
                    break;
                case 1:
                    m_PosMontee = StartPosKey;
                    m_PosMontee.y -= 30.0f;

                    m_ActZoom = new ActionCard.ActionCardZoom(m_Card, m_PosMontee, 
                                            Vector2.one * AppStatusManager.CardZoomFactor, 0.16f);
                    m_ActZoom.StartAction();
                    m_Step = 2;
                    break;
                case 2:
                    m_ActZoom = new ActionCard.ActionCardZoom(m_Card, StartPosKey, 
                                            Vector2.one * AppStatusManager.CardZoomFactor, 0.08f);
                    m_ActZoom.StartAction();
                    m_Step = 3;
                    break;
                case 3:
                    AudioManager.PlayClip2D((AudioClip)Resources.Load("Sons/SndEff_A_ClickBox"), 1.0f);
                    m_ActZoom = new ActionCard.ActionCardZoom(m_Card, m_PosEcrasement, 
                                            m_ZoomEcrasement* AppStatusManager.CardZoomFactor, 0.08f);
                    m_ActZoom.StartAction();
                    m_Step = 4;
                    // R is copied from the saved inset on every cycle, so the 2 px shift never
                    // accumulates.
                    R = RFond;
                    R.y -= 2;
                    TheFond.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().pixelInset = R;
                    break;
                case 4:
                    m_ActZoom = new ActionCard.ActionCardZoom(m_Card, StartPosKey, 
                                            Vector2.one * AppStatusManager.CardZoomFactor, 0.08f);
                    m_ActZoom.StartAction();
                    m_Step = 5;
                    TheFond.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().pixelInset = RFond;
                    break;
                case 5:
                    m_ActZoom = new ActionWait(2.0f);
                    m_ActZoom.StartAction();
                    m_Step = 6;
                    break;
                case 6:
                    m_ActZoom = new ActionCard.ActionCardZoom(m_Card, m_PosEcrasement, 
                                            m_ZoomEcrasement* AppStatusManager.CardZoomFactor, 0.08f);
                    m_ActZoom.StartAction();
                    m_Step = 0;
                    break;
            }

            // Returns true on every frame while active, so the cycle never ends on its own; only
            // EndAction stops it.
            return true;
        }

        public override bool OnGUI()
        {
            // The radar is drawn only until DoAction sees it finish.
            if (m_ActionRadar != null && !m_ActionRadarIsFinished)
            {
                m_ActionRadar.OnGUI();
            }

            if (m_ActFade != null)
            {
                m_ActFade.OnGUI();
            }

            return true;
        }

        public override void EndAction()
        {
            if (m_ActionParticleWizz != null)
            {
                m_ActionParticleWizz.EndAction();
            }

            // Clearing m_Card means StartAction would fail until SetCard supplies a card again.
            m_Card = null;
            m_ActionRadarIsFinished = true;
            m_DoAction = false;
            if(m_ActionRadar != null)
            {
                m_ActionRadar.EndAction();
            }
            m_ActionRadar = null;
            m_ActFade = null;
            m_ActionParticleWizz = null;
            m_ActZoom = null;
        }
    }
}
